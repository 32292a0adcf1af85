// Stand-in for the IntelliLock licensing runtime: it holds no licence and refuses every one.
namespace IntelliLock.Licensing
{
    public static class EvaluationMonitor
    {
        public static bool IsLicensed => false;

        // A licence file handed over is read and refused: IsLicensed stays false.
        public static void LoadLicense(byte[] license) { }
    }
}
