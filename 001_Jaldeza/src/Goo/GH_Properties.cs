/*
 * Wraps a string-to-string dictionary as Grasshopper data. Validity means a dictionary is present,
 * and the text form lists one "key : value" pair per line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;

namespace Jaldeza.Goo
{
    public class GH_Properties : GH_Goo<Dictionary<String, String>>
    {
        public override bool IsValid
        {
            get
            {
                return Value != null;
            }
        }

        public override string TypeName
        {
            get { return "Properties"; }
        }

        public override string TypeDescription
        {
            get { return "Properties"; }
        }

        public override IGH_Goo Duplicate()
        {
            return new GH_Properties(this);
        }

        public override string ToString()
        {
            if (Value != null)
            {
                // For example, entries a=1 and b=2 produce the two lines "a : 1" and "b : 2",
                // joined by a newline.
                var outputString = Value.Select(p => p.Key + " : " + p.Value);
                return string.Join("\n", outputString);
            }

            return string.Empty;
        }

        public GH_Properties()
        {
            Value = null;
        }

        public GH_Properties(Dictionary<string, string> dictionary)
        {
            // A null or empty dictionary leaves Value null, so an empty set of properties reads as
            // invalid.
            if (dictionary != null && dictionary.Any())
            {
                Value = dictionary;
            }
        }

        public GH_Properties(GH_Properties properties)
        {
            if (properties.Value != null)
            {
                // Copies the entries into a new dictionary, so adding or removing keys on the
                // duplicate does not affect the source.
                Value = new Dictionary<string, string>(properties.Value);
            }
        }
    }
}
