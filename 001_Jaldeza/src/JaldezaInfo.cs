/*
 * Plugin metadata that Grasshopper reads for this assembly. Source looks the assembly up by this
 * Id, so changing it also changes how the icon folder is found.
 */
using System;
using System.Drawing;

namespace Jaldeza
{
    public class JaldezaInfo : Grasshopper.Kernel.GH_AssemblyInfo
    {
        public override string Version => "2.1.7";

        public override string Name
        {
            get => "Jaldeza";
        }

        public override Bitmap Icon
        {
            get => null;
        }

        public override string Description
        {
            get => "Velvinix library.";
        }

        public override Guid Id
        {
            // A new Guid is built on each call, but always from the same string, so the value
            // never changes.
            get => new Guid("ba94e942-3a76-4d29-ba2b-954bd6a3a4a4");
        }
        
        public override string AuthorName
        {
            get => "Zentanex";
        }
        
        public override string AuthorContact
        {
            get => "www.zentanex.example";
        }
    }
}
