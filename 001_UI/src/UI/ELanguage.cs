namespace UI
{
    /// <summary>
    /// The languages of the text table; the value is what PlayerPrefs "language" keeps.
    /// </summary>
    public enum ELanguage
    {
        NOT_INITED = -1,
        EN = 0,
        RU = 1,
        PL = 2
    }
}
