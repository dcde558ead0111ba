/*
 * Checks the application's base directory for UpdateFile.zip and, if present, unpacks every entry
 * into that directory with DotNetZip, replacing existing files, then starts ObtaRex.exe from
 * there. Without the archive it exits and does nothing.
 */
using Ionic.Zip;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Updater
{
    class Program
    {
        static void Main(string[] args)
        {
            // 1. ตรวจสอบก่อนว่่ามีไฟล์ .zip อยุ่ เเล้วเป็น UpdateFile.zip ไหม
            // 2. ถ้าใช้ ให้ทำการ แตกไฟล์ UpdateFile.zip
            // 3. หลังเเตกไฟล์เสร็จ ให้สั่งรันโปรแกรม

            string appPath = AppDomain.CurrentDomain.BaseDirectory;
            string fullPathStr = Path.Combine(appPath, "UpdateFile.zip");

            if ((System.IO.File.Exists(fullPathStr)))
            {
                //เเตกไฟล์ที่จำเป็น Dll
                Console.WriteLine("Extract Files ...");
                System.Threading.Thread.Sleep(2000);

                // The archive is checked again after the pause. If it has gone by then, extraction
                // is skipped but the executable is still started.
                if ((System.IO.File.Exists(fullPathStr)))
                {
                    //UnZip file UpdateFile.Zip
                    using (ZipFile zip1 = ZipFile.Read(fullPathStr))
                    {
                        // here, we extract every entry
                        foreach (ZipEntry e in zip1)
                        {
                            // OverwriteSilently replaces files already present instead of throwing
                            // or prompting.
                            e.Extract(appPath, ExtractExistingFileAction.OverwriteSilently);
                        }
                    }
                }

                // RUN NewVersion
                string StrFileApp = "ObtaRex.exe";
                string fullPathStrFile = Path.Combine(appPath, StrFileApp);

                Process.Start(fullPathStrFile);

            } //ZIP
        }
      }
    }
