/*
 * Tests kit database loading and kit user-page decoding. Two tests write a small XML database to a
 * temp file, load it through KitXmlDatabase, and apply its single kit's user-page layout to a byte
 * buffer with UserPage. A third test serves the same XML from a local server and has UpdateHelper
 * fetch it into the kit database folder under a temporary XDG_DATA_HOME. It then reloads the
 * cached copy. The update test changes a process-wide environment variable and clears it again in
 * finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using Teltarex.PelmeVik;
using Teltarex.PelmeVikLib;
using Xunit;

namespace Tests.Programming
{
    public class KitPageTests
    {
        /// <summary>
        /// One kit with one register, "Board", at byte 0x10, holding a string parameter at 0x08 of
        /// size 32. The second test derives its layout by replacing the exact parameter attribute
        /// text, so an edit here must keep that substring intact.
        /// </summary>
        const string Database =
            "<Kits Version=\"1.2.0\" UpdateUrl=\"\"><KitInfo><KitId>XplainedMini</KitId><Title>Xplained Mini</Title>" +
            "<KitSpecificUserPage><reg name=\"Board\" offset=\"0x10\"><parameters><param type=\"string\" name=\"Name\" offset=\"0x08\" size=\"32\" /></parameters></reg></KitSpecificUserPage>" +
            "</KitInfo></Kits>";

        [Fact]
        public void DecodesTheKitsUserPage()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, Database);
            KitsKitInfo kit = new KitXmlDatabase().Load(file).Single();
            byte[] data = new byte[64];
            // Parameter offsets and sizes count bits. Bit 0x08 is byte 1 of the register, so the
            // text starts at 0x10 + 1 = 0x11, and 32 bits hold the four characters.
            Encoding.ASCII.GetBytes("MINI").CopyTo(data, 0x11);

            // The result is a flat list with the register entry first, marked isreg, followed by
            // its parameters.
            var parameters = new UserPage(kit.KitSpecificUserPage, data).GetAllParameters();

            Assert.True(parameters[0].isreg);
            Assert.Equal("Board", parameters[0].name);
            Assert.Equal("MINI", parameters[1].value);
        }

        [Fact]
        public void DecodesABitFieldPastTheFirst256BitsOfTheKitsUserPage()
        {
            string file = Path.GetTempFileName();
            // The field starts at bit 0x120 = 288, beyond the first 256 bits, and is 4 bits wide.
            File.WriteAllText(file, Database.Replace("type=\"string\" name=\"Name\" offset=\"0x08\" size=\"32\"", "type=\"bit\" name=\"Revision\" offset=\"0x120\" size=\"4\""));
            KitsKitInfo kit = new KitXmlDatabase().Load(file).Single();
            byte[] data = new byte[64];
            // 0x120 / 8 = 36, so byte 0x10 + 36 = 52 gets 0x05. Its low four bits are 0101, which
            // fits in the 64-byte buffer.
            data[0x10 + 0x120 / 8] = 0x05;

            var parameters = new UserPage(kit.KitSpecificUserPage, data).GetAllParameters();

            // Highest bit of the field first.
            Assert.Equal("0101", parameters[1].value);
        }

        [Fact]
        public void UpdatesTheKitDatabaseFromTheServer()
        {
            // The ETag keeps HTTP's quoted entity-tag form.
            var server = new LocalServer { Body = Database, ETag = "\"v2\"" };
            // A fresh folder for each run keeps an earlier run's cached database and ETag file out
            // of the way.
            string home = Path.Combine(Path.GetTempPath(), "kits" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            try
            {
                // The update address is the options page's setting; outside the shell the page is made without its shell base.
                var options = (OptionPageGrid)FormatterServices.GetUninitializedObject(typeof(OptionPageGrid));
                options.UpdateURL = server.Address + "KitDatabase.xml";
                var helper = new UpdateHelper();
                // KIT_DATABASE_FOLDER is parsed as a URI. Its path part comes back escaped, so it
                // is unescaped before being joined with the file name.
                string cache = Path.Combine(Uri.UnescapeDataString(new UriBuilder(helper.KIT_DATABASE_FOLDER).Path), "KitDatabase.xml");

                // The save finishes after this call returns, which is why the test polls for the
                // ETag file below.
                helper.GetUpdate(options.UpdateURL);
                // The server's ETag is stored once the database is saved.
                string etag = Path.Combine(Path.GetDirectoryName(cache), "KitDatabase-etag.txt");
                // Waits at most 200 × 25 ms = 5 s. On a timeout the loop just ends and the load
                // below fails instead.
                for (int i = 0; i < 200 && !File.Exists(etag); i++)
                    Thread.Sleep(25);

                var database = new KitXmlDatabase();
                Assert.Equal("XplainedMini", database.Load(cache).Single().KitId);
                // Version is read from the root element's Version attribute during Load.
                Assert.Equal("1.2.0", database.Version);
            }
            finally
            {
                // The variable is process-wide, so it is cleared whatever the outcome.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
                server.Dispose();
            }
        }
    }
}
