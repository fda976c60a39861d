namespace VelviNix.Kvartirografiya
{
    /// <summary>
    /// Undefined is -1 so Studio takes 0 and each later size counts up from it.
    /// </summary>
    public enum FlatSize
    {
        Undefined = -1,
        Studio,
        OneBedroom,
        TwoBedrooms,
        ThreeBedrooms,
        FourBedrooms,
        FiveBedrooms,
        All, // summary rows of a unit-mix table
    }

    /// <summary>
    /// Codes are stored by position; inserting a member shifts the values of all later ones,
    /// including Nothing.
    /// </summary>
    public enum ApartmentLocation
    {
        CL,  //center left alignment
        CLD, //center left alignment down
        CLU, //center left alignment up
        CR,  //center right alignment
        CRU, //center right alignment up
        CRD, //center right alignment down
        MD, //mdian down
        MU, //median up
        BL,  //bottom left
        ML, //middle left
        MR, //middle right
        TL,   //top left
        LLU, //lift lobby left up   
        Nothing,
        BR,   //bottom right
        TR,   //top right
        TLW,    //top left with windows
        TRW,    //top right with windows
    }

    internal enum HblockSide
    {
        Left,
        Right,
        Top,
        Bottom,
    }

    /// <summary>
    /// Unset is 0, so a default value means no anchor was chosen.
    /// </summary>
    public enum VerticalSizeAnchor : int
    {
        Unset,
        Left,
        Right,
        VerticalMiddle
    } 
    public enum HorizontalSizeAnchor : int
    {
        Unset,
        Top,
        Bottom,
        HorizontalMiddle
    }

    /// <summary>
    /// Unset is 0; the other letters name sides of the block.
    /// </summary>
    public enum ScaleSide : int
    {
        Unset,
        L,
        U,
        R,
        D
    }
}
