// Stand-in for the IntelliLock licensing runtime: it holds no licence and refuses every one.
namespace IntelliLock.Licensing
{
    public static class EvaluationMonitor
    {
        public static bool IsLicensed => false;
    }
}
