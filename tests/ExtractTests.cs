using System;
using System.Diagnostics;
using System.IO;
using Xunit;
public class ExtractTests
{
    const string ReleaseFolder="Golosom-0.1.0-beta.3-x64";
    static readonly string Root=Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"../../../.."));
    static readonly string Built=Path.Combine(Root,"src/bin/Debug/net48");
    static int Run(string program,string arguments)
    {
        bool mono=Type.GetType("Mono.Runtime")!=null;
        ProcessStartInfo start=new ProcessStartInfo(mono?"mono":program,mono?"\""+program+"\" "+arguments:arguments);
        start.UseShellExecute=false;
        using(Process process=Process.Start(start))
        {
            process.WaitForExit();
            return process.ExitCode;
        }
    }
    static string NewFolder()
    {
        string folder=Path.Combine(Path.GetTempPath(),"extract-test-"+Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }
    [Fact]
    public void ExtractToUnpacksOnceAndRefusesWrongArguments()
    {
        string program=Path.Combine(Built,"ExtractGolosom.exe");
        string parent=NewFolder();
        string release=Path.Combine(parent,ReleaseFolder);
        Assert.Equal(0,Run(program,"--extract-to \""+parent+"\""));
        Assert.Equal(3,Directory.GetFiles(release).Length);
        foreach(string payload in Directory.GetFiles(Path.Combine(Root,"stubs/payload")))
        {
            Assert.Equal(File.ReadAllText(payload),File.ReadAllText(Path.Combine(release,Path.GetFileName(payload))));
        }
        Assert.Equal(1,Run(program,"--extract-to \""+parent+"\""));
        Assert.Equal(new[]{release},Directory.GetFileSystemEntries(parent));
        Assert.Equal(3,Directory.GetFiles(release).Length);
        string other=NewFolder();
        File.WriteAllText(Path.Combine(other,ReleaseFolder),"");
        Assert.Equal(1,Run(program,"--extract-to \""+other+"\""));
        Assert.Single(Directory.GetFileSystemEntries(other));
        Assert.Equal(2,Run(program,"--extract-to"));
    }
    [Fact]
    public void InternetZoneIsCarriedOverAndAnUnreadableOneStopsExtraction()
    {
        string copy=NewFolder();
        foreach(string file in Directory.GetFiles(Built))
        {
            File.Copy(file,Path.Combine(copy,Path.GetFileName(file)));
        }
        string program=Path.Combine(copy,"ExtractGolosom.exe");
        string zone=program+":Zone.Identifier";
        Process.Start("ln","-s \""+zone+"\" \""+zone+"\"").WaitForExit();
        string parent=NewFolder();
        Assert.Equal(1,Run(program,"--extract-to \""+parent+"\""));
        Assert.Empty(Directory.GetFileSystemEntries(parent));
        File.Delete(zone);
        File.WriteAllText(zone,"[ZoneTransfer]\r\nZoneId=3\r\n");
        Assert.Equal(0,Run(program,"--extract-to \""+parent+"\""));
        foreach(string name in new[]{"hex.exe","hex.com","Start-Golosom.cmd"})
        {
            Assert.Equal(File.ReadAllText(zone),File.ReadAllText(Path.Combine(parent,ReleaseFolder,name)+":Zone.Identifier"));
        }
    }
}
