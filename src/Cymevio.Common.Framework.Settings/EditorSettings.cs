/*
 * Declares EditorSettings, a class with no members.
 */
namespace Cymevio.Common.Framework.Settings
{
    public class EditorSettings { }
}
