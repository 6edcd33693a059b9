/*
 * Declares an internal enum with four named fade modes.
 */
namespace lanveVex
{
    internal enum FadeType
    {
        /// <summary>
        /// None equals zero, so it is the enum's default value.
        /// </summary>
        None,
        FadeIn,
        FadeOut,
        FadeFast
    }
}
