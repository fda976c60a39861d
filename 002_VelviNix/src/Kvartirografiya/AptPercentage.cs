/*
 * Describes one target share of the apartment mix: room count, euro flag, area size, apartment
 * count and percentage. It tests whether containers, geometries or other shares fall under it.
 */
using System;
using VelviNix.Kvartirografiya;

namespace VelviNix.Kvartirografiya
{
    public class AptPercentage
    {
        public AptPercentage() { }

        /// <summary>
        /// A null source leaves all defaults. Size is always rebuilt through the AreaSize copy
        /// constructor, so a null source Size becomes an empty AreaSize.
        /// </summary>
        public AptPercentage(AptPercentage aptPercentage)
        {
            if (aptPercentage == null) return;
            NumberOfRooms = aptPercentage.NumberOfRooms;
            Size = new AreaSize(aptPercentage.Size);
            NumberOfApartments = aptPercentage.NumberOfApartments;
            Percentage = aptPercentage.Percentage;
            Euro = aptPercentage.Euro;
        }

        /// <summary>
        /// Количество комнат по типу квартиры.
        /// </summary>
        public FlatSize NumberOfRooms { get; set; }
        /// <summary>
        /// Евро-формат (Н3+)
        /// </summary>
        public bool Euro { get; set; }
        /// <summary>
        /// Размер, по которому подбираются подходящие квартиры.
        /// </summary>
        public AreaSize Size { get; set; }
        /// <summary>
        /// Собственное количество квартир этого типа. 
        /// </summary>

        public int NumberOfApartments { get; set; }
        /// <summary>
        /// Процент от всех квартир.
        /// </summary>

        public double Percentage { get; set; }

        /// <summary>
        /// Matches on equal room count and euro flag, with the rounded area checked inclusively
        /// against the size bounds. Math.Round sends halves to the even number, so 44.5 becomes 44
        /// and 44.6 becomes 45.
        /// </summary>
        internal bool IsMatch(AptContainer aptCode)
        {
            return aptCode.RoomCount == (int)NumberOfRooms
                && Math.Round(aptCode.Area) >= Size.MinArea && Math.Round(aptCode.Area) <= Size.MaxArea
                && aptCode.Euro == Euro;
        }

        /// <summary>
        /// Compares only size id, euro flag and room count, ignoring area bounds, counts and
        /// percentage.
        /// </summary>
        internal bool IsMatch(AptPercentage aptPer)
        {
           return aptPer.Size.Id == Size.Id && aptPer.Euro == Euro && aptPer.NumberOfRooms == NumberOfRooms;
        }

        /// <summary>
        /// Same test as the AptContainer overload, read from an AptGeometry's RoomsCount, Area and
        /// Euro.
        /// </summary>
        internal bool IsMatch(AptGeometry aptCode)
        {
            return aptCode.RoomsCount == (int)NumberOfRooms
                && Math.Round(aptCode.Area) >= Size.MinArea && Math.Round(aptCode.Area) <= Size.MaxArea
                && aptCode.Euro == Euro;
        }


        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            AptPercentage apt = obj as AptPercentage;
            if (apt == null) return false;

            return Equals(apt);
        }

        /// <summary>
        /// Equality uses the room count and the area bounds only; euro flag, size id, counts and
        /// percentage take no part.
        /// </summary>
        public bool Equals(AptPercentage other)
        {
            if (NumberOfRooms == other.NumberOfRooms &&
                (Size.MinArea == other.Size.MinArea && Size.MaxArea == other.Size.MaxArea))
                return true;

            else return false;
        }

        public override string ToString()
        {
            // A null Size leaves the id part of the text empty.
            return $"{NumberOfRooms}-{Size?.Id}-{NumberOfApartments}шт.-{Percentage}%";
        }
    }
}
