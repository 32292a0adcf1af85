namespace Cymevio.Database.Main.Controls
{
    /// <summary>
    /// Holds no state or behaviour.
    /// </summary>
    public class LicenseHelper
    {
        public LicenseHelper()
        {
        }
    }
}
