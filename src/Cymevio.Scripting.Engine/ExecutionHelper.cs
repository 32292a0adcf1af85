namespace Cymevio.Scripting.Engine
{
    // Targets of using-aliases in MainFrame.2 only.
    public interface IExecute2 { }

    public static class ExecutionHelper { }
}
