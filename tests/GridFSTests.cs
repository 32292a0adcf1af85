/*
 * Drives the GridFS manager of a connected MainFrame through upload, download and delete on a file
 * of several chunks. Each step is checked in two places: in the manager's list view, and in the
 * fs.files and fs.chunks collections, which are queried directly on the server through Execute.
 * Each test gets its own server, frame and temporary directory. Dispose tears them down in order:
 * it disconnects and disposes the frame, then stops the server, then deletes the directory with
 * everything in it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Cymevio.Database.Logic.Win.GridFS;
using Cymevio.Database.Main;
using MongoDB.Bson;
using Xunit;

namespace DatabaseManager.Tests
{
    // MongoDB › GridFS on the stand-in: upload, list, download and delete a file of several chunks.
    public class GridFSTests : IDisposable
    {
        readonly MongoServer.Server server = new MongoServer.Server(0);
        readonly MainFrame frame;
        readonly string dir = Path.Combine(Path.GetTempPath(), "gfs-" + Guid.NewGuid().ToString("N"));

        public GridFSTests()
        {
            Directory.CreateDirectory(dir);
            frame = TestUtil.StartMongo(server, "db", "{ insert: 'c', documents: [ { a: 1 } ] }");
        }

        public void Dispose()
        {
            frame.Disconnect();
            frame.Dispose();
            server.Stop();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Runs a raw command against database db, bypassing the program under test.
        /// </summary>
        BsonDocument Cmd(string json) => server.Execute("db", BsonDocument.Parse(json));

        [Fact]
        public void UploadListDownloadAndDeleteAFile()
        {
            // The click handler is private, so reflection invokes it with a null sender. Single
            // then requires that exactly one GFSManagerControl exists afterwards.
            typeof(MainFrame).GetMethod("btnGridFS_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(frame, new object[] { null, EventArgs.Empty });
            var gfs = TestUtil.Find<GFSManagerControl>(frame).Single();
            // Reading Handle forces the list view's window to be created, so its items can be read
            // before it is ever shown.
            _ = gfs.listView.Handle;
            Assert.Empty(gfs.listView.Items);

            var data = new byte[600 * 1024];
            // The fixed seed makes the 600 KB of data the same on every run.
            new Random(5).NextBytes(data);
            string file = Path.Combine(dir, "photo.bin"), copy = Path.Combine(dir, "copy.bin");
            File.WriteAllBytes(file, data);
            gfs.Upload(file);
            var item = gfs.listView.Items.Cast<ListViewItem>().Single();
            Assert.Equal(new[] { "photo.bin", "600 KB" }, new[] { item.Text, item.SubItems[1].Text });
            Assert.True(item.Selected);
            var id = Cmd("{ find: 'fs.files' }")["cursor"]["firstBatch"][0]["_id"];
            // With the standard GridFS chunk size of 255 KB, 600 KB splits into 255 + 255 + 90, so
            // three chunks must carry this file's _id.
            Assert.Equal(3L, Cmd("{ count: 'fs.chunks', query: { files_id: " + id.ToJson() + " } }")["n"].ToInt64());

            gfs.Download(copy);
            Assert.Equal(data, File.ReadAllBytes(copy));

            // Delete asks for confirmation; Modal answers Yes, after which both the list entry and
            // every chunk of the file must be gone.
            TableTestUtil.Modal(gfs.Delete, f => TableTestUtil.Press(f, "Yes"));
            Assert.Empty(gfs.listView.Items);
            Assert.Equal(0L, Cmd("{ count: 'fs.chunks', query: { files_id: " + id.ToJson() + " } }")["n"].ToInt64());
        }
    }
}
