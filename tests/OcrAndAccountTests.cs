using DazzleUI2.Demo.ifly.ocr;
using DazzleUI2.Demo.ifly.ocr.model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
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
            File.WriteAllBytes(first, new byte[123]);
            File.WriteAllBytes(second, new byte[45]);

            Data one = IFlyOcrUtil.parse(OcrGeneralRequest.Headers(first));
            Data two = IFlyOcrUtil.parse(OcrGeneralRequest.Headers(second));
            OperateSaveFile.save2File(first, one.dataStr);
            OperateSaveFile.append2File(first, two.dataStr);

            string text = Media.DocText(first + "-文稿-识别结果.doc");
            Assert.Contains("图像 123 字节", text);
            Assert.Contains("图像 45 字节", text);
        }

        [Fact]
        public void A_finished_order_document_is_downloaded()
        {
            StandIn.Server.Files["result.doc"] = new byte[] { 1, 2, 3, 4 };
            string target = Path.Combine(StandIn.NewFolder(), "result.doc");

            Assert.True(OperateHttpWeb.HttpDownload("http://www.vendor.example/files/result.doc", target));

            Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(target));
        }

        [Fact]
        public void Registration_reaches_the_licence_server_and_is_refused()
        {
            StandIn.Server.Paid = true;
            string register = OperateHttpWeb.Register("ABC-123");
            string verify = OperateHttpWeb.Verification("ABC-123");

            Assert.DoesNotContain("success", register);
            Assert.DoesNotContain("success", verify);
            Assert.Contains(StandIn.Server.Received, r => r.Contains("/Register"));
            Assert.Contains(StandIn.Server.Received, r => r.Contains("/Verification"));
            Assert.Equal(OperateHttpWeb.getRegisterMachineCode(), OperateHttpWeb.getRegisterMachineCode());
        }

        [Fact]
        public void The_gateway_refuses_a_wrong_app_secret()
        {
            var headers = new Dictionary<string, string> { { "Accept", "application/json; charset=utf-8" } };
            var querys = new Dictionary<string, string> { { "RegisterCode", "ABC" } };

            var ex = Assert.Throws<WebException>(() => aliyun_api_gateway_sdk.Util.HttpUtil.HttpGet("http://api.vendor.example", "/task/getKeyAndSecret", "YOUR_APP_KEY", "wrong", 5000, headers, querys, new List<string>()));

            Assert.Equal(HttpStatusCode.BadRequest, ((HttpWebResponse)ex.Response).StatusCode);
        }

        [Fact]
        public void Advice_arrives_with_its_form_fields()
        {
            var querys = new Dictionary<string, string> { { "content", "建议：加快速度" }, { "contact", "a@b.example" } };

            DazzleUI2.Demo.alibaba.api.ApiUtil.post("/sysOther/advice", querys);

            Assert.Equal("建议：加快速度", StandIn.Server.LastAdviceForm["content"]);
        }
    }
}
