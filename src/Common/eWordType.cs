namespace Symenex.Ribbon.Common
{
    /// <summary>
    /// The version of Word that loaded the add-in.
    /// </summary>
    public enum eWordType
    {
        Word2007,
        Word2010,
        Other
    }
}
