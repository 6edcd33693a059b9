namespace lanveVex
{
    /// <summary>
    /// Look used to paint themed menus. Members take implicit values in declared order, so Vista is
    /// zero and the default.
    /// </summary>
    public enum MenuType
    {
        /// <summary>
        /// Mimicks the menu type used in Windows Vista
        /// </summary>
        Vista,
        
        /// <summary>
        /// Mimicks the menu type used in Microsoft Office 2007
        /// </summary>
        Office,

        /// <summary>
        /// Two-color menu type with custom arrow image
        /// </summary>
        Custom,

        /// <summary>
        /// Flat-colored menu type
        /// </summary>
        Flat
    }
}
