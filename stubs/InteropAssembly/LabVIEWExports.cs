// Stand-in for the encoding engine (InteropAssembly.LabVIEWExports), which can't be had: a plain
// one with no cipher. It splits a file into sub-blocks kept as the entries of a zip, and rebuilds
// the file from them, with only the members that LvAPI calls.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace InteropAssembly
{
    /// <summary>
    /// All state is static and shared across calls. ENCODE_DECODE only sets the connected flag, and
    /// opcode 7 clears it. Output_fn reports that flag as all three server bytes, along with the
    /// progress counters. Each dotnet_Input_stop call zeroes those counters before Encode or Decode
    /// advances them block by block. A block-length index above 11 picks a random length. Opcodes
    /// other than 1, 2, 3 and 7 return only the empty outputs.
    /// </summary>
    public static class LabVIEWExports
    {
        /// <summary>The sub-block lengths that LvAPI's block-length index 0 to 10 names.</summary>
        private static readonly int[] BlockLengths = { 1024, 2048, 4096, 8192, 16384, 32768, 65536, 131072, 262144, 524288, 1048576 };
        private static readonly Random Random = new Random();
        private static bool connected;
        private static double progress;
        private static int totalBlocks;
        private static int blocksCompleted;

        public static void ENCODE_DECODE(string customerId, int mode)
        {
            connected = true;
        }

        public static void Output_fn(out byte server1, out byte server2, out byte server12, out double encodingProgress, out int total, out int completed)
        {
            server1 = server2 = server12 = (byte)(connected ? 1 : 0);
            encodingProgress = progress;
            total = totalBlocks;
            completed = blocksCompleted;
        }

        /// <summary>
        /// 1 encodes fileList[0]; 2 decodes [aRecord, target, b_z_records, key_A, zip path, filename,
        /// contacts]; 3 decodes as 2 into the folder in slot 1, then encodes that file as 1; 7
        /// disconnects.
        /// </summary>
        public static void dotnet_Input_stop(int opcode, string[] fileList, byte blockLength, byte encryptionType, out short status, out string aRecord, out string[] records, out int blockSize, out string reportUrl)
        {
            status = 0;
            aRecord = "";
            records = Enumerable.Repeat("", 12).ToArray();
            blockSize = 0;
            reportUrl = "";
            progress = totalBlocks = blocksCompleted = 0;
            switch (opcode)
            {
                case 1:
                    Encode(fileList[0], blockLength, out aRecord, out records, out blockSize, out reportUrl);
                    break;
                case 2:
                    Decode(fileList);
                    break;
                case 3:
                    Encode(Decode(fileList), blockLength, out aRecord, out records, out blockSize, out reportUrl);
                    break;
                case 7:
                    connected = false;
                    break;
            }
        }

        private static void Encode(string source, byte blockLength, out string aRecord, out string[] records, out int blockSize, out string reportUrl)
        {
            byte[] data = File.ReadAllBytes(source);
            if (blockLength < BlockLengths.Length)
            {
                blockSize = BlockLengths[blockLength];
            }
            else if (blockLength == 11)
            {
                // Automatic: the largest length that still gives at least 8 sub-blocks.
                blockSize = BlockLengths.LastOrDefault(length => length * 8 <= data.Length);
                blockSize = blockSize == 0 ? BlockLengths[0] : blockSize;
            }
            else
            {
                blockSize = BlockLengths[Random.Next(BlockLengths.Length)];
            }
            string record = aRecord = Guid.NewGuid().ToString("N");
            string zipPath = Path.Combine(Path.GetTempPath(), aRecord + ".zip");
            int count = Math.Max(1, (data.Length + blockSize - 1) / blockSize);
            string[] names = Enumerable.Range(0, count).Select(i => record + "_" + i).ToArray();
            totalBlocks = count;
            File.Delete(zipPath);
            using (ZipArchive zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                for (int i = 0; i < count; i++)
                {
                    using (Stream entry = zip.CreateEntry(names[i]).Open())
                    {
                        entry.Write(data, i * blockSize, Math.Min(blockSize, data.Length - i * blockSize));
                    }
                    blocksCompleted = i + 1;
                    progress = 100.0 * blocksCompleted / count;
                }
            }
            reportUrl = "https://engine.example/report/" + aRecord;
            records = Enumerable.Repeat("", 12).ToArray();
            records[0] = zipPath;
            records[3] = aRecord;
            records[4] = count.ToString();
            records[5] = Path.GetFileName(source);
            records[6] = string.Join(",", names);
            records[7] = blockSize.ToString();
            records[10] = Guid.NewGuid().ToString("N") + ",0";
            records[11] = data.Length.ToString();
        }

        /// <summary>Returns the path of the rebuilt file.</summary>
        private static string Decode(string[] fileList)
        {
            string target = Directory.Exists(fileList[1]) ? Path.Combine(fileList[1], fileList[5]) : fileList[1];
            string[] names = fileList[2].Split(',');
            totalBlocks = names.Length;
            using (ZipArchive zip = ZipFile.OpenRead(fileList[4]))
            using (FileStream output = File.Create(target))
            {
                foreach (string name in names)
                {
                    using (Stream entry = zip.GetEntry(name).Open())
                    {
                        entry.CopyTo(output);
                    }
                    blocksCompleted++;
                    progress = 100.0 * blocksCompleted / totalBlocks;
                }
            }
            return target;
        }
    }
}
