/*
 * Wraps the Ionic.Zip (DotNetZip) library to build zip archives from files, file lists or a whole
 * folder, and to extract archives into a target directory. Each public method opens its own
 * ZipFile inside a using block, so no archive state is shared between calls. Every method catches
 * any exception and reports it only as a false return. The progress variants raise the
 * progress_num event with a running count after each file is added or each entry is extracted.
 * Extraction first passes every entry name through check_entry_path, which throws if the entry
 * would be written outside the target directory.
 */
using System.Collections.Generic;
using System.Windows.Forms;


namespace dravalio.lanlerix
{
  /// <summary>
  /// Holds no state except the event subscription list, so one instance can serve many calls; the
  /// overloads differ only in how sources are passed and whether a password is applied.
  /// </summary>
  public  class quavavex_zip
    {
        /// <summary>
        /// Receives a running count of processed items, starting at 1, rather than a percentage;
        /// callers that want a percentage must know the total themselves.
        /// </summary>
        public delegate void kjueventhandler(int count);
        /// <summary>
        /// Raised only by the progressbar methods, synchronously on the calling thread; each raise
        /// is guarded by a null check, so having no subscriber is allowed.
        /// </summary>
        public event kjueventhandler progress_num;


        //zip
        public bool zip_files(string sourcefiles_path_and_name, string des_path_and_filename, string passw)
        {
            // Starts as true and is set to false only by the catch, so the caller learns success
            // or failure but never the cause (missing source, locked target, bad path).
            bool retbool;
            retbool = true;
            try
            {
                // The using block disposes the ZipFile even when AddFile or Save throws, before
                // control reaches the catch.
                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                {
                    // Lets entry names that the default encoding cannot represent be stored as
                    // UTF-8.
                    zip.UseUnicodeAsNecessary = true;
                    // Assigned before AddFile so the library encrypts the entry added below with
                    // it; unlike zip_files_withdir and zip_folder, the value is applied as given
                    // with no "" or "0" check.
                    zip.Password = passw;
                    // The empty directory argument places the file at the archive root, dropping
                    // its folder path; for example C:\data\a.txt becomes the entry a.txt.
                    zip.AddFile(sourcefiles_path_and_name, "");
                    // Nothing is written to the destination until Save, so a failure while adding
                    // leaves the destination file untouched.
                    zip.Save(des_path_and_filename);
                }
            }
            catch
            {
                retbool = false;
            }
            return retbool;
        }

        /// <summary>
        /// Same as the single-file overload, but every path in the array goes to the archive root
        /// under one shared password.
        /// </summary>
        public bool zip_files(string[] sourcefiles_path_and_name, string des_path_and_filename, string passw)
        {
            bool retbool;
            retbool = true;
            try
            {
                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                {
                    zip.UseUnicodeAsNecessary = true;
                    zip.Password = passw;
                    // Because each file is flattened to the root, two sources with the same file
                    // name in different folders map to the same entry name, which the library
                    // rejects by throwing; the call then returns false and no archive is saved.
                    foreach (string ss in sourcefiles_path_and_name)
                    {
                        zip.AddFile(ss, "");
                    }
                    zip.Save(des_path_and_filename);
                }
            }
            catch
            {
                retbool = false;
            }
            return retbool;
        }

        /// <summary>
        /// List form of the array overload; a null list throws inside the try and yields false,
        /// while an empty list saves an archive with no entries.
        /// </summary>
        public bool zip_files(List<string> sourcefiles_path_and_name, string des_path_and_filename, string passw)
        {
            bool retbool;
            retbool = true;
            try
            {
                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                {
                    zip.UseUnicodeAsNecessary = true;
                    zip.Password = passw;
                    foreach (string ss in sourcefiles_path_and_name)
                    {
                        zip.AddFile(ss, "");
                    }
                    zip.Save(des_path_and_filename);
                }
            }
            catch
            {
                retbool = false;
            }
            return retbool;
        }

        /// <summary>
        /// Overload without a password: the archive is written unencrypted, with the single file at
        /// the root.
        /// </summary>
        public bool zip_files(string sourcefiles_path_and_name, string des_path_and_filename)
        {
            bool retbool;
            retbool = true;
            try
            {
                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                {
                    zip.UseUnicodeAsNecessary = true;
                    zip.AddFile(sourcefiles_path_and_name, "");
                    zip.Save(des_path_and_filename);
                }
            }
            catch
            {
                retbool = false;
            }
            return retbool;
        }

        /// <summary>
        /// Unencrypted array variant; entries are added in array order.
        /// </summary>
        public bool zip_files(string[] sourcefiles_path_and_name, string des_path_and_filename)
        {
            bool retbool;
            retbool = true;
            try
            {
                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                {
                    zip.UseUnicodeAsNecessary = true;
                    foreach (string ss in sourcefiles_path_and_name)
                    {
                        zip.AddFile(ss, "");
                    }
                    zip.Save(des_path_and_filename);
                }
            }
            catch
            {
                retbool = false;
            }
            return retbool;
        }

        /// <summary>
        /// Unencrypted list variant with the same root flattening and duplicate-name behaviour as
        /// the password overloads.
        /// </summary>
        public bool zip_files(List<string> sourcefiles_path_and_name, string des_path_and_filename)
        {
            bool retbool;
            retbool = true;
            try
            {
                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                {
                    zip.UseUnicodeAsNecessary = true;
                    foreach (string ss in sourcefiles_path_and_name)
                    {
                        zip.AddFile(ss, "");
                    }
                    zip.Save(des_path_and_filename);
                }
            }
            catch
            {
                retbool = false;
            }
            return retbool;
        }


        //zip files with directory structure
        public bool zip_files_withdir(List<string> sourcefiles_path_and_name, string des_path_and_filename, string passw)
        {
            // Differs from zip_files in keeping each file's directory path inside the archive and
            // in treating the password as optional.
            bool retbool;
            retbool = true;
            try
            {
                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                {
                    //if password is not empty, "" or 0 then encrypt with pw
                    if(passw!="" && passw!="0")
                    { zip.Password = passw; }
                    zip.UseUnicodeAsNecessary = true;
                    foreach (string ss in sourcefiles_path_and_name)
                    {
                        // Called without a directory argument, so the library derives the entry's
                        // folder from the source path; for example C:\data\sub\a.txt keeps
                        // data\sub in its entry name.
                        zip.AddFile(ss);
                    }
                    zip.Save(des_path_and_filename);
                }   
            }
            catch
            {
                retbool = false;
            }
            return retbool;
        }


        //zip with progressbar
        public bool zip_files_progressbar(string sourcefiles_path_and_name, string des_path_and_filename, string passw)
        {
            // Counts files handed to the archive; with a single source it only ever reaches 1.
            int prg_in = 0;
            bool retbool;
            retbool = true;
            try
            {
                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                {
                    zip.UseUnicodeAsNecessary = true;
                    zip.Password = passw;
                    zip.AddFile(sourcefiles_path_and_name, "");
                    // The count is raised after AddFile but before Save, so it tracks files queued
                    // rather than bytes written; the final count arrives before the archive exists
                    // on disk.
                    prg_in = prg_in + 1;
                    if (progress_num != null)
                    {
                        progress_num(prg_in);
                    }
                    zip.Save(des_path_and_filename);
                }
            }
            catch
            {
                retbool = false;
            }
            return retbool;
        }

        /// <summary>
        /// Raises progress_num once per array element; for three files the handler receives 1, 2
        /// and 3 before the single Save at the end.
        /// </summary>
        public bool zip_files_progressbar(string[] sourcefiles_path_and_name, string des_path_and_filename, string passw)
        {
            int prg_in = 0;
            bool retbool;
            retbool = true;
            try
            {
                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                {
                    zip.UseUnicodeAsNecessary = true;
                    zip.Password = passw;
                    foreach (string ss in sourcefiles_path_and_name)
                    {
                        zip.AddFile(ss, "");
                        prg_in = prg_in + 1;
                        if (progress_num != null)
                        {
                            progress_num(prg_in);
                        }
                    }
                    // Save can still fail after every progress event has fired, so a handler that
                    // saw the full count must still check the returned value.
                    zip.Save(des_path_and_filename);
                }
            }
            catch
            {
                retbool = false;
            }
            return retbool;
        }

        /// <summary>
        /// List version of the password progress overload; the count equals the number of list
        /// items added so far.
        /// </summary>
        public bool zip_files_progressbar(List<string> sourcefiles_path_and_name, string des_path_and_filename, string passw)
        {
            int prg_in = 0;
            bool retbool;
            retbool = true;
            try
            {
                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                {
                    zip.UseUnicodeAsNecessary = true;
                    zip.Password = passw;
                    foreach (string ss in sourcefiles_path_and_name)
                    {
                        zip.AddFile(ss, "");
                        prg_in = prg_in + 1;
                        if (progress_num != null)
                        {
                            progress_num(prg_in);
                        }
                    }
                    zip.Save(des_path_and_filename);
                }
            }
            catch
            {
                retbool = false;
            }
            return retbool;
        }


        /// <summary>
        /// Single-file, unencrypted progress variant; fires the event once with 1, then saves.
        /// </summary>
        public bool zip_files_progressbar(string sourcefiles_path_and_name, string des_path_and_filename)
        {
            int prg_in = 0;
            bool retbool;
            retbool = true;
            try
            {
                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                {
                    zip.UseUnicodeAsNecessary = true;
                    zip.AddFile(sourcefiles_path_and_name, "");
                    prg_in = prg_in + 1;
                    if (progress_num != null)
                    {
                        progress_num(prg_in);
                    }
                    zip.Save(des_path_and_filename);
                }
            }
            catch
            {
                retbool = false;
            }
            return retbool;
        }

        /// <summary>
        /// Unencrypted array progress variant; the event fires once per AddFile in array order.
        /// </summary>
        public bool zip_files_progressbar(string[] sourcefiles_path_and_name, string des_path_and_filename)
        {
            int prg_in = 0;
            bool retbool;
            retbool = true;
            try
            {
                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                {
                    zip.UseUnicodeAsNecessary = true;
                    foreach (string ss in sourcefiles_path_and_name)
                    {
                        zip.AddFile(ss, "");
                        prg_in = prg_in + 1;
                        if (progress_num != null)
                        {
                            progress_num(prg_in);
                        }
                    }
                    zip.Save(des_path_and_filename);
                }
            }
            catch
            {
                retbool = false;
            }
            return retbool;
        }

        /// <summary>
        /// Unencrypted list progress variant, otherwise identical to the array form.
        /// </summary>
        public bool zip_files_progressbar(List<string> sourcefiles_path_and_name, string des_path_and_filename)
        {
            int prg_in = 0;
            bool retbool;
            retbool = true;
            try
            {
                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                {
                    zip.UseUnicodeAsNecessary = true;
                    foreach (string ss in sourcefiles_path_and_name)
                    {
                        zip.AddFile(ss, "");
                        prg_in = prg_in + 1;
                        if (progress_num != null)
                        {
                            progress_num(prg_in);
                        }
                    }
                    zip.Save(des_path_and_filename);
                }
            }
            catch
            {
                retbool = false;
            }
            return retbool;
        }





        //zip folder
        public bool zip_folder(string foldername_from, string toname, string passw)
        {
            // Archives an entire folder; "" and "0" both mean no encryption, as in
            // zip_files_withdir.
            bool retbool;
            retbool = true;
            try
            {
                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                {
                    zip.UseUnicodeAsNecessary = true;
                    if (passw != "" && passw != "0") { zip.Password = passw; }
                    // Adds the folder's contents recursively with paths relative to
                    // foldername_from, so subfolders are kept in the archive.
                    zip.AddDirectory(foldername_from);
                    zip.Save(toname);
                }
            }
            catch
            {
                retbool = false;
            }
            return retbool;
        }



        /// <summary>
        /// Throws IOException when an entry name resolves outside des_dir; the callers' catch
        /// blocks turn that into a false return.
        /// </summary>
        private static void check_entry_path(string des_dir, string entry_name)
        {
            // An empty or null des_dir is treated as the current directory, and GetFullPath turns
            // relative forms into an absolute path for the comparison.
            string basedir = System.IO.Path.GetFullPath(string.IsNullOrEmpty(des_dir) ? "." : des_dir);
            // The trailing separator keeps a sibling folder from passing the prefix test; without
            // it, base C:\out would accept C:\out2\x.
            if (!basedir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                basedir = basedir + System.IO.Path.DirectorySeparatorChar;
            }
            // GetFullPath collapses ".." segments, and Combine returns a rooted entry name
            // unchanged, so both escape forms show up in the resolved path.
            string target = System.IO.Path.GetFullPath(System.IO.Path.Combine(basedir, entry_name));
            // Example: des_dir C:\out and entry ../evil.txt resolve to C:\evil.txt, which does not
            // start with C:\out\ and is rejected; the comparison ignores case.
            if (!target.StartsWith(basedir, System.StringComparison.OrdinalIgnoreCase))
            {
                throw new System.IO.IOException("Entry lies outside the target folder: " + entry_name);
            }
        }

        //unzip
        public bool unzip_files(string sourcefiles_path_and_name, string des_dir, string passw)
        {
            bool retbool;
            retbool = true;
            try
            {
                // Read opens an existing archive; a missing or unreadable file throws here and the
                // method returns false.
                using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(sourcefiles_path_and_name))
                {
                    // Set on the archive before the loop, so it is in place when each entry is
                    // extracted below.
                    zip.Password = passw;

                    foreach (Ionic.Zip.ZipEntry e in zip)
                    {
                        // Checked per entry just before extracting it, so entries earlier in the
                        // archive are already on disk when a later one is rejected, and the method
                        // still returns false.
                        check_entry_path(des_dir, e.FileName);
                        // Files that already exist at the target path are replaced without
                        // prompting.
                        e.Extract(des_dir, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                    }
                }

            }
            catch
            {
                retbool = false;
            }
            return retbool;
        }

        /// <summary>
        /// Unencrypted extraction; apart from the missing password it runs the same path check and
        /// overwrite loop.
        /// </summary>
        public bool unzip_files(string sourcefiles_path_and_name, string des_dir)
        {
            bool retbool;
            retbool = true;
            try
            {

                using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(sourcefiles_path_and_name))
                {
                    // Applies the same Unicode name setting used when writing.
                    zip.UseUnicodeAsNecessary = true;
                    foreach (Ionic.Zip.ZipEntry e in zip)
                    {
                        check_entry_path(des_dir, e.FileName);
                        e.Extract(des_dir, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                    }
                }

            }
            catch
            {
                retbool = false;
            }
            return retbool;
        }


        //unzip with progressbar
        public bool unzip_files_progressbar(string sourcefiles_path_and_name, string des_dir, string passw)
        {
            // Counts extracted entries, including directory entries, as the loop visits them in
            // archive order.
            int prg_in = 0;
            bool retbool;
            retbool = true;
            try
            {
                using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(sourcefiles_path_and_name))
                {
                    zip.Password = passw;

                    foreach (Ionic.Zip.ZipEntry e in zip)
                    {
                        check_entry_path(des_dir, e.FileName);
                        e.Extract(des_dir, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                        // Raised after each entry is extracted, so the count shows how many
                        // entries are already written to disk.
                        prg_in = prg_in + 1;
                        if (progress_num != null)
                        {
                            progress_num(prg_in);
                        }
                    }
                }

            }
            catch
            {
                retbool = false;
            }
            return retbool;
        }

        /// <summary>
        /// Unencrypted extraction that raises progress_num after each entry; a rejected or failing
        /// entry stops the loop without a further event.
        /// </summary>
        public bool unzip_files_progressbar(string sourcefiles_path_and_name, string des_dir)
        {
            int prg_in = 0;
            bool retbool;
            retbool = true;
            try
            {

                using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(sourcefiles_path_and_name))
                {
                    zip.UseUnicodeAsNecessary = true;
                    foreach (Ionic.Zip.ZipEntry e in zip)
                    {
                        check_entry_path(des_dir, e.FileName);
                        e.Extract(des_dir, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                        prg_in = prg_in + 1;
                        if (progress_num != null)
                        {
                            progress_num(prg_in);
                        }
                    }
                }

            }
            catch
            {
                retbool = false;
            }
            return retbool;
        }

        //uziping without pw and uTf8 unicodeing
        //this is fot zip with no progressbar
        public bool unzip_files_unico(string sourcefiles_path_and_name, string des_dir)
        {
            // Same steps as the two-argument unzip_files: Unicode names, no password, path check,
            // then overwrite on extract.
            bool retbool;
            retbool = true;
            try
            {

                using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(sourcefiles_path_and_name))
                {
                    zip.UseUnicodeAsNecessary = true;
                    foreach (Ionic.Zip.ZipEntry e in zip)
                    {
                        // The path check runs here too, so an entry escaping des_dir aborts the
                        // loop and the method returns false.
                        check_entry_path(des_dir, e.FileName);
                        e.Extract(des_dir, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                    }
                }

            }
            catch
            {
                retbool = false;
            }
            return retbool;
        }



    }



}
