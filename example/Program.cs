using System;
using System.IO;
using dravalio.lanlerix;

namespace example
{
    class Program
    {
        // example ARCHIVE PASSWORD FILE...: zips the files into ARCHIVE, then unzips it into the
        // folder beside ARCHIVE that is named after it without its extension.
        static void Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("usage: example ARCHIVE PASSWORD FILE...");
                return;
            }
            quavavex_zip zip = new quavavex_zip();
            zip.progress_num += n => Console.WriteLine("progress " + n);
            string[] files = new string[args.Length - 2];
            Array.Copy(args, 2, files, 0, files.Length);
            Console.WriteLine("zip_files_progressbar: " + zip.zip_files_progressbar(files, args[0], args[1]));
            string des_dir = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(args[0])), Path.GetFileNameWithoutExtension(args[0]));
            Console.WriteLine("unzip_files: " + zip.unzip_files(args[0], des_dir, args[1]));
        }
    }
}
