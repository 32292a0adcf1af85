/*
 * Lists the files of a MongoDB GridFS bucket and uploads, downloads and deletes them through a row
 * of buttons. InitEditor takes the bucket name from the hint and loads the list. Each list item
 * keeps its GridFSFileInfo in Tag, which Selected and Upload read back. Every button action and
 * the first load run through Try, and each operation builds a fresh bucket object on the
 * provider's database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Cymevio.Common.Framework.Controls;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Provider.Mongo;
using Cymevio.Framework.Services;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.GridFS;

namespace Cymevio.Database.Logic.Win.GridFS
{
    // GridFS files of the MongoDB database (hint: null or {collection, pageSize}): list, upload, download, delete.
    public class GFSManagerControl : BaseWorkControl
    {
        public readonly ListView listView;
        private readonly FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
        // The bucket: "fs", or the hinted collection less its ".files"/".chunks".
        private string bucketName = "fs";

        public GFSManagerControl()
        {
            listView = AddList("File", "Size", "Uploaded");
            Controls.Add(bar);
            AddButton("Upload", () => { string f = AskFile(true, null); if (f != null) Upload(f); });
            AddButton("Download", () => { if (Selected() != null) { string f = AskFile(false, Selected().Filename); if (f != null) Download(f); } });
            AddButton("Delete", Delete);
            AddButton("Refresh", LoadFiles);
        }

        public override void InitEditor(DatabaseProvider provider, Form parentForm, IFrameworkServiceProvider ifsp, object hint)
        {
            base.InitEditor(provider, parentForm, ifsp, hint);
            List<object> hintList = hint as List<object>;
            string c = hintList == null ? null : hintList[0] as string;
            // A trailing ".files" or ".chunks" is removed, so "photos.files" gives the bucket
            // "photos"; a missing or empty name keeps "fs".
            if (c != null && c.Length > 0) bucketName = Regex.Replace(c, @"\.(files|chunks)$", "");
            Try(LoadFiles);
        }

        private void AddButton(string text, Action click)
        {
            var b = new Button { Text = text, AutoSize = true };
            b.Click += (s, e) => Try(click);
            bar.Controls.Add(b);
        }

        private GridFSBucket Bucket
        {
            // A new bucket is built on every access, and the cast requires the provider to be a
            // MongoProvider.
            get { return new GridFSBucket(((MongoProvider)provider).Db, new GridFSBucketOptions { BucketName = bucketName }); }
        }

        private GridFSFileInfo Selected()
        {
            // Only the first selected item counts.
            return listView.SelectedItems.Count > 0 ? (GridFSFileInfo)listView.SelectedItems[0].Tag : null;
        }

        // The file to upload (open) or where to save a download; null when cancelled.
        private string AskFile(bool open, string name)
        {
            // Upload shows an open dialog, while Download shows a save dialog that proposes the
            // stored file name.
            using (FileDialog d = open ? (FileDialog)new OpenFileDialog() : new SaveFileDialog { FileName = name })
                return d.ShowDialog(this) == DialogResult.OK ? d.FileName : null;
        }

        public void LoadFiles()
        {
            listView.Items.Clear();
            // An empty filter matches every file in the bucket; sizes are formatted through a
            // DbTable's DataSize, and upload times are shown in local time.
            foreach (var f in Bucket.Find(FilterDefinition<GridFSFileInfo>.Empty).ToList())
                listView.Items.Add(new ListViewItem(new[] { f.Filename, new DbTable { Size = f.Length }.DataSize, f.UploadDateTime.ToLocalTime().ToString() }) { Tag = f });
        }

        // Stores the file under its name and selects it in the list.
        public void Upload(string file)
        {
            ObjectId id;
            using (var s = File.OpenRead(file))
                id = Bucket.UploadFromStream(Path.GetFileName(file), s);
            LoadFiles();
            foreach (ListViewItem i in listView.Items) i.Selected = ((GridFSFileInfo)i.Tag).Id == id;
        }

        // Writes the selected file's bytes to file.
        public void Download(string file)
        {
            // File.Create replaces any existing file at that path; Selected must not be null here,
            // which the Download button checks first.
            using (var s = File.Create(file))
                Bucket.DownloadToStream(Selected().Id, s);
        }

        // Deletes the selected file and its chunks once the user confirms.
        public void Delete()
        {
            var f = Selected();
            // Nothing happens without a selection, or when the answer is anything but Yes.
            if (f == null || ims.ShowQuestionDialog("Do you really want to delete selected items?") != DialogResult.Yes) return;
            // GridFS deletion removes both the file document and its chunks, and the list is then
            // reloaded.
            Bucket.Delete(f.Id);
            LoadFiles();
        }
    }
}
