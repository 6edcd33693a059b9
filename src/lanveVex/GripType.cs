namespace lanveVex
{
    /// <summary>
    /// Style of the resize grip drawn on a themed window; Dotted is the default.
    /// </summary>
    public enum GripType
    {
        /// <summary>
        /// Basic dock-style grip
        /// </summary>
        Dotted, 

        /// <summary>
        /// Dots grip (larger than standard grip)
        /// </summary>
        LargeDot, 

        /// <summary>
        /// Solid triangle grip
        /// </summary>
        Solid
    }
}
