/*
 * Checks BRARIBEXCustomization parsing through both Init overloads: one on a stream, one on a path
 * in the OEM public folder. Parse wraps the XML text in a UTF-8 MemoryStream, so each test passes
 * markup straight in and gets back both the result code and the filled object. The tests pin which
 * elements become items, which bad items are dropped, and which inputs fail the whole Init.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using BRARIBEX.Customization;
using Xunit;

namespace Tests
{
    public class CustomizationTests
    {
        private static CustResult Parse(string xml, out BRARIBEXCustomization cust)
        {
            cust = new BRARIBEXCustomization("App");
            return cust.Init(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
        }

        [Fact]
        public void InitStream_BuildsTheTree()
        {
            BRARIBEXCustomization cust;
            // 4294967295 is uint.MaxValue, so it must land in CustItemUint without overflow; the
            // nested composition checks that children are parsed too.
            Assert.Equal(CustResult.SUCCESS, Parse("<customization name=\"Converter\" version=\"2\">"
                + "<int name=\"i\" value=\"-5\"/><uint name=\"u\" value=\"4294967295\"/><string name=\"s\" value=\"text\"/>"
                + "<composition name=\"c\"><int name=\"inner\" value=\"1\"/></composition></customization>", out cust));

            Assert.Equal("Converter", cust.Name);
            Assert.Equal("2", cust.Version);
            CustItem[] items = cust.GetRootComposition().CustItems.ToArray();
            Assert.Equal(-5, ((CustItemInt)items[0]).Value);
            Assert.Equal(4294967295u, ((CustItemUint)items[1]).Value);
            Assert.Equal("text", ((CustItemString)items[2]).Value);
            CustItemComposition comp = (CustItemComposition)items[3];
            Assert.Equal(CustItemType.COMPOSITION, comp.Type);
            Assert.Equal("inner", comp.CustItems.Single().Name);
        }

        [Fact]
        public void InitStream_DropsBadItemsAndKeepsTheirSiblings()
        {
            BRARIBEXCustomization cust;
            // 2147483648 is one past int.MaxValue and -1 is below the uint range. Both items and
            // the unknown element are dropped while Init still succeeds.
            Assert.Equal(CustResult.SUCCESS, Parse("<customization><int name=\"big\" value=\"2147483648\"/>"
                + "<uint name=\"neg\" value=\"-1\"/><other name=\"x\"/><string name=\"ok\"/></customization>", out cust));

            CustItemString item = (CustItemString)cust.GetRootComposition().CustItems.Single();
            Assert.Equal("ok", item.Name);
            // A string item without a value attribute is kept with a null Value.
            Assert.Null(item.Value);
        }

        [Fact]
        public void InitStream_RejectsNullAndOtherRoots()
        {
            BRARIBEXCustomization cust = new BRARIBEXCustomization("App");
            // The cast selects the Stream overload: a null stream is a parameter error, while a
            // wrong root or unclosed XML gives ERROR_UNKNOWN.
            Assert.Equal(CustResult.ERROR_INVALID_PARAM, cust.Init((Stream)null));
            Assert.Equal(CustResult.ERROR_UNKNOWN, Parse("<settings><int name=\"i\" value=\"1\"/></settings>", out cust));
            Assert.Equal(CustResult.ERROR_UNKNOWN, Parse("<customization>", out cust));
        }

        [Fact]
        public void InitFile_ReadsFromTheOemPublicArea()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "sub", "Some.xml"),
                "<customization name=\"Some\" version=\"3\"><string name=\"WCR_URL\" value=\"http://127.0.0.1/wcr\"/></customization>");
            Environment.SetEnvironmentVariable("BRARIBEX_OEM_PUBLIC", dir);

            BRARIBEXCustomization cust = new BRARIBEXCustomization("App");
            // The path is relative to the BRARIBEX_OEM_PUBLIC folder and uses a backslash as its
            // separator.
            Assert.Equal(CustResult.SUCCESS, cust.Init("sub\\Some.xml"));
            Assert.Equal("Some", cust.Name);
            Assert.Equal("3", cust.Version);
            Assert.Equal("http://127.0.0.1/wcr", ((CustItemString)cust.GetRootComposition().CustItems.Single()).Value);

            // A missing file reports ERROR_UNKNOWN, the same code as malformed XML.
            Assert.Equal(CustResult.ERROR_UNKNOWN, new BRARIBEXCustomization("App").Init("sub\\Missing.xml"));
        }
    }
}
