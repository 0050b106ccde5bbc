/*
 * Covers image recognition, from request to parsed Data to a Word document. It also covers
 * appending to a document that was rewritten with uncompressed parts, downloading a finished file,
 * and the licence and advice calls, all through the local server. The server's recognition reply
 * includes the image's byte count, which lets each assertion tie the text to its input file. The
 * constructor resets Paid, so only the recognition test runs with paid access.
 */
using DazzleUI2.Demo.ifly.ocr;
using DazzleUI2.Demo.ifly.ocr.model;
using ICSharpCode.SharpZipLib.Zip;
using System.Collections.Generic;
using System.IO;
using UIShell.WpfShellPlugin;
using Util;
using Xunit;

namespace DazzleUI2.Demo.Tests
{
    /// <summary>
    /// 图像识别 (OCRPage), 人工精转's download, and the licence and advice calls of the help pages.
    /// </summary>
    [Collection("stand-in")]
    public class OcrAndAccountTests
    {
        public OcrAndAccountTests()
        {
            StandIn.Server.Paid = false;
        }

        [Fact]
        public void Two_images_are_read_into_one_document()
        {
            StandIn.Server.Paid = true;
            string dir = StandIn.NewFolder();
            string first = Path.Combine(dir, "a.png");
            string second = Path.Combine(dir, "b.png");
            // The two images differ in length, so their results can be told apart by "图像 N 字节".
            File.WriteAllBytes(first, new byte[123]);
            File.WriteAllBytes(second, new byte[45]);

            Data one = IFlyOcrUtil.parse(OcrGeneralRequest.Request(first));
            Data two = IFlyOcrUtil.parse(OcrGeneralRequest.Request(second));
            OperateSaveFile.save2File(first, one.dataStr);
            // The document is named after the first image's path, so the second result is appended
            // to the same file that save2File created.
            OperateSaveFile.append2File(first, two.dataStr);

            string text = Media.DocText(first + "-文稿-识别结果.doc");
            Assert.Contains("图像 123 字节", text);
            Assert.Contains("图像 45 字节", text);

            string third = Path.Combine(dir, "c.png");
            File.WriteAllBytes(third, new byte[] { 0xFB, 0xFF, 0xBF, 0xF8 }); // Base64 "+/+/+A=="
            Assert.Contains("图像 4 字节", IFlyOcrUtil.parse(OcrGeneralRequest.Request(third)).dataStr);
            // Both the general and the handwriting request must deliver the four bytes unchanged
            // for the server to report 4.
            Assert.Contains("图像 4 字节", IFlyOcrUtil.parse(OcrHandwritingRequest.Request(third)).dataStr);
        }

        [Fact]
        public void Results_are_appended_to_a_document_saved_uncompressed()
        {
            string image = Path.Combine(StandIn.NewFolder(), "a.png");
            string doc = image + "-文稿-识别结果.doc";
            OperateSaveFile.save2File(image, "第一段");
            // the same parts stored uncompressed, as another program may save them: the appended package is shorter
            using (var zin = new ZipFile(new MemoryStream(File.ReadAllBytes(doc))))
            using (var zout = new ZipOutputStream(File.Create(doc)))
            {
                zout.SetLevel(0);
                foreach (ZipEntry e in zin)
                {
                    // A new entry carrying only the name takes its method and sizes from the
                    // output stream at level 0, rather than from the original entry.
                    zout.PutNextEntry(new ZipEntry(e.Name));
                    // GetInputStream gives the part decompressed, so the bytes written are stored
                    // as they are.
                    zin.GetInputStream(e).CopyTo(zout);
                }
            }

            // The append has to read and rewrite a package whose parts are stored rather than
            // deflated.
            OperateSaveFile.append2File(image, "第二段");

            string text = Media.DocText(doc);
            Assert.Contains("第一段", text);
            Assert.Contains("第二段", text);
        }

        [Fact]
        public void A_finished_order_document_is_downloaded()
        {
            StandIn.Server.Files["result.doc"] = new byte[] { 1, 2, 3, 4 };
            string target = Path.Combine(StandIn.NewFolder(), "result.doc");

            Assert.True(OperateHttpWeb.HttpDownload("http://www.vendor.example/files/result.doc", target));

            Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(target));

            // The second, shorter download must replace the file completely. A write over the old
            // file without truncation would leave 5, 6, 3, 4.
            StandIn.Server.Files["result.doc"] = new byte[] { 5, 6 };
            Assert.True(OperateHttpWeb.HttpDownload("http://www.vendor.example/files/result.doc", target));
            Assert.Equal(new byte[] { 5, 6 }, File.ReadAllBytes(target));
        }

        [Fact]
        public void Registration_reaches_the_licence_server_and_is_refused()
        {
            // The refusal is expected to echo the entered code and the machine code that
            // getRegisterMachineCode returns. Both Register and Verification must show it.
            string refusal = "注册码无效：ABC-123，机器码：" + OperateHttpWeb.getRegisterMachineCode();

            Assert.Contains(refusal, OperateHttpWeb.Register("ABC-123"));
            Assert.Contains(refusal, OperateHttpWeb.Verification("ABC-123"));
        }

        [Fact]
        public void Advice_arrives_with_its_form_fields()
        {
            var querys = new Dictionary<string, string> { { "tel", "13800000000" }, { "content", "建议：加快速度" } };

            // The dictionary goes out as form fields, and the server keeps the last advice form it
            // received for the checks below.
            DazzleUI2.Demo.alibaba.api.ApiUtil.post("/sysOther/advice", querys);

            Assert.Equal("13800000000", StandIn.Server.LastAdviceForm["tel"]);
            Assert.Equal("建议：加快速度", StandIn.Server.LastAdviceForm["content"]);
        }
    }
}
