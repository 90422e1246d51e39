namespace BelriTia.Interfaces
{
    /// <summary>
    /// Address of the privacy policy page that the platform ships with the app.
    /// </summary>
    public interface IPoliticaPrivacidade
    {
        string FilePath();
    }
}
