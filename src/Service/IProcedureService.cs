using Cymevio.Database.Main.Data.Project;
using Cymevio.Database.Provider.Data;

namespace Cymevio.Database.Main.Service
{
    /// <summary>
    /// Contract for creating, editing and running stored procedures.
    /// </summary>
    public interface IProcedureService
    {
        /// <summary>
        /// Opens a new procedure.
        /// </summary>
        void NewProcedure();

        /// <summary>
        /// Edit a procedure
        /// </summary>
        /// <param name="procedureName"></param>
        void EditProcedure(string procedureName);

        /// <summary>
        /// Select Procedure
        /// </summary>
        /// <param name="procedureName"></param>
        /// <param name="arguments"></param>
        void SelectProcedure(string procedureName, string arguments);
    }
}
