// Stand-in for the patch service (port + 3 of the game-server stand-in; the client reaches it through the host names
// that PatchUtility and PatchManager name, which the Player and the tests look up at it: WWW.Hosts). GET
// /API/GetServiceInfo.aspx answers Code 0 (go on), an empty Msg and the game-server address in Url;
// /API/GetPatchListToJSON.aspx lists the zip files, and /<name>.zip serves them. A zip is built from each folder of
// PatchData (named "<major version>-<n>"): its files and the list.txt of their names and sizes that PatchManager checks.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal static class PatchHttp
    {
        private static readonly Lazy<Dictionary<string, byte[]>> Zips = new Lazy<Dictionary<string, byte[]>>(BuildZips);

        // A JObject, a zip's bytes, or null (not found).
        public static object Route(string path, string self, string gameAddress)
        {
            if (path.StartsWith("/API/GetServiceInfo.aspx"))
                return new JObject { ["Code"] = 0, ["Msg"] = "", ["Url"] = gameAddress };
            if (path.StartsWith("/API/GetPatchListToJSON.aspx"))
            {
                var files = Zips.Value.Select(z => new JObject { ["@FileName"] = z.Key, ["@FileSize"] = z.Value.Length.ToString(), ["@TargetFilePath"] = self + "/" + z.Key });
                return new JObject { ["FTT"] = new JObject { ["@FileSetNo"] = "1", ["Update"] = new JArray(files) } };
            }
            byte[] zip;
            return Zips.Value.TryGetValue(path.TrimStart('/'), out zip) ? zip : null;
        }

        private static Dictionary<string, byte[]> BuildZips()
        {
            var zips = new Dictionary<string, byte[]>();
            foreach (var folder in Directory.GetDirectories(Path.Combine(AppContext.BaseDirectory, "PatchData")))
            {
                var files = Directory.GetFiles(folder);
                var output = new MemoryStream();
                using (var zip = new ZipArchive(output, ZipArchiveMode.Create, true))
                {
                    foreach (var file in files)
                        zip.CreateEntryFromFile(file, Path.GetFileName(file));
                    using (var list = new StreamWriter(zip.CreateEntry("list.txt").Open()))
                        list.Write(files.Length + "\n" + string.Concat(files.Select(f => Path.GetFileName(f) + "\t" + new FileInfo(f).Length + "\n")));
                }
                zips[Path.GetFileName(folder) + ".zip"] = output.ToArray();
            }
            return zips;
        }
    }
}
