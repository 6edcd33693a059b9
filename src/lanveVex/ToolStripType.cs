namespace lanveVex
{
    /// <summary>
    /// How a themed toolbar background is painted. Values are implicit, so VerticalGradient is the
    /// default and adding members anywhere but the end shifts later values.
    /// </summary>
    public enum ToolStripType
    {
        /// <summary>
        /// Vertical gradient strip (top-to-bottom)
        /// </summary>
        VerticalGradient,

        /// <summary>
        /// Horizontal gradient strip (left-to-right)
        /// </summary>
        HorizontalGradient,

        /// <summary>
        /// Flat-colored strip (uses top color property)
        /// </summary>
        FlatColor,
    
        /// <summary>
        /// Image (centered) with custom overlay color
        /// </summary>
        Image,
        
        /// <summary>
        /// Use the system-defined ToolStripProfessionalRenderer and ToolStripProfessionalRenderer outer border
        /// </summary>
        System
    }
}
