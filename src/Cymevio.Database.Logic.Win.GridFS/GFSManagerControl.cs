using Cymevio.Common.Framework.Controls;

namespace Cymevio.Database.Logic.Win.GridFS
{
    // GridFS files of the MongoDB database (hint: null or {collection, pageSize}).
    public class GFSManagerControl : BaseWorkControl
    {
        public GFSManagerControl()
        {
            AddList("File", "Size", "Uploaded");
        }
    }
}
