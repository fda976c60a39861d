/*
 * Pairs an id with a placement plane. Plane is a struct, so both the copy constructor and the
 * id/plane constructor store their own copy of it.
 */
using MongoDB.Bson.Serialization.Attributes;
using Rhino.Geometry;
using System;
using System.Security.Policy;
using VelviNix.Data.Models;

namespace VelviNix
{
    public class ProtoElement
    {
        public string Id { get; set; }
        public Plane Plane { get; set; }
        public ProtoElement() { }

        /// <summary>
        /// Creates duplicate of proto element
        /// </summary>
        /// <param name="protoElement"></param>
        public ProtoElement(ProtoElement protoElement)
        {
            if (protoElement == null) return;
            Id = protoElement.Id;
            Plane = protoElement.Plane;
        }

        public ProtoElement(string id, Plane plane)
        {
            // A null or empty id leaves both Id and Plane at their defaults, even when the plane
            // passed in is valid.
            if (String.IsNullOrEmpty(id)) return;
            Id = id;
            Plane = plane;
        }
    }
}
