/*
 * Declares loading and storing a named file's stream inside a project directory.
 */
using System.IO;

namespace Cymevio.Common.Framework.Services
{
    public interface IProjectStorageService
    {
        Stream LoadFileFromProject(string dir, string fileName);
        void StoreFileToProject(string dir, string fileName, Stream stream);
    }
}
