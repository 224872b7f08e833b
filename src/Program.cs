using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32.SafeHandles;
static class ExtractGolosom
{
    const string ReleaseFolder="Golosom-0.1.0-beta.3-x64";
    const string Payload="Golosom.Payload.zip";
    const string InternetZone=":Zone.Identifier";
    const uint GenericRead=0x80000000U;
    const uint GenericWrite=0x40000000U;
    const uint ShareRead=1;
    const uint CreateAlways=2;
    const uint OpenExisting=3;
    const int FileNotFound=2;
    [DllImport("kernel32.dll",SetLastError=true,CharSet=CharSet.Unicode)]
    static extern SafeFileHandle CreateFile(string path,uint access,uint shareMode,IntPtr securityAttributes,uint disposition,uint flags,IntPtr templateFile);
    [STAThread]
    public static int Main(string[] arguments)
    {
        bool extractOnly=arguments.Length==2&&arguments[0]=="--extract-to";
        if(arguments.Length!=0&&!extractOnly)
        {
            return 2;
        }
        try
        {
            string destination;
            if(extractOnly)
            {
                destination=arguments[1];
            }
            else
            {
                Application.EnableVisualStyles();
                using(FolderBrowserDialog dialog=new FolderBrowserDialog())
                {
                    dialog.Description="Выберите папку для распаковки Голосом.";
                    if(dialog.ShowDialog()!=DialogResult.OK)
                    {
                        return 0;
                    }
                    destination=dialog.SelectedPath;
                }
            }
            string target=Extract(destination);
            if(!extractOnly)
            {
                Process.Start("explorer.exe","\""+target+"\"");
                MessageBox.Show("Откройте Start-Golosom.cmd в распакованной папке.","Голосом");
            }
            return 0;
        }
        catch(Exception exception)
        {
            if(!extractOnly)
            {
                MessageBox.Show(exception.Message,"Голосом",MessageBoxButtons.OK,MessageBoxIcon.Error);
            }
            return 1;
        }
    }
    static string Extract(string parent)
    {
        parent=Path.GetFullPath(parent);
        string target=Path.Combine(parent,ReleaseFolder);
        if(Directory.Exists(target)||File.Exists(target))
        {
            throw new IOException("Папка выпуска уже существует. Выберите другую папку.");
        }
        string staging=Path.Combine(parent,".golosom-extract-"+Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(staging);
        try
        {
            using(Stream embedded=Assembly.GetExecutingAssembly().GetManifestResourceStream(Payload))
            using(ZipArchive archive=new ZipArchive(embedded,ZipArchiveMode.Read))
            {
                archive.ExtractToDirectory(staging);
            }
            PreserveInternetZone(Assembly.GetExecutingAssembly().Location,staging);
            Directory.Move(staging,target);
            return target;
        }
        finally
        {
            if(Directory.Exists(staging))
            {
                Directory.Delete(staging,true);
            }
        }
    }
    static void PreserveInternetZone(string extractor,string staging)
    {
        using(SafeFileHandle source=CreateFile(extractor+InternetZone,GenericRead,ShareRead,IntPtr.Zero,OpenExisting,0,IntPtr.Zero))
        {
            if(source.IsInvalid)
            {
                int error=Marshal.GetLastWin32Error();
                if(error==FileNotFound)
                {
                    return;
                }
                throw new Win32Exception(error);
            }
            using(FileStream zone=new FileStream(source,FileAccess.Read))
            {
                foreach(string name in new[]{"hex.exe","hex.com","Start-Golosom.cmd"})
                {
                    string path=Path.Combine(staging,name)+InternetZone;
                    using(SafeFileHandle target=CreateFile(path,GenericWrite,0,IntPtr.Zero,CreateAlways,0,IntPtr.Zero))
                    {
                        if(target.IsInvalid)
                        {
                            throw new Win32Exception(Marshal.GetLastWin32Error());
                        }
                        zone.Position=0;
                        using(FileStream output=new FileStream(target,FileAccess.Write))
                        {
                            zone.CopyTo(output);
                        }
                    }
                }
            }
        }
    }
}
