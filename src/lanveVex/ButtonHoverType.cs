namespace lanveVex
{
    /// <summary>
    /// Chooses how a themed button reacts to the mouse. Values have no explicit numbers, so Flat is
    /// zero and the default; reordering changes stored values.
    /// </summary>
    public enum ButtonHoverType
    {
        /// <summary>
        /// No effect (same as standard button)
        /// </summary>
        Flat,

        /// <summary>
        /// Button overlaps form slightly and gets brighter upon mouseover
        /// </summary>
        Glow,

        /// <summary>
        /// Button gets brighter and slightly larger upon mouseover
        /// </summary>
        Raised,

        /// <summary>
        /// Button gets brighter upon mouseover with glass effect
        /// </summary>
        Glass,

        /// <summary>
        /// Button gets brighter and slightly larger upon mouseover with bevelled edges
        /// </summary>
        Bevelled
    }
}
