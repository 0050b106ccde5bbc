/*
 * Builds Word (.docx) files with NPOI. The two WordWrite methods start a new document with a bold,
 * red, double-bordered heading, differing only in its text. They add one indented paragraph per
 * block of content and then create or overwrite the file at path. WordAppend4Ocr loads an existing
 * file, appends the blocks the same way, and writes the result back to the same path.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using NPOI.XWPF.UserModel;
 

namespace DazzleUI2.Demo.util {
    class WordUtil {


        /// <summary>
        /// 生成word结果文件
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="content"> 结果集合</param>
        public static void WordWrite(string path,string content)
        {
          XWPFDocument document = new XWPFDocument();
          XWPFParagraph p1 = document.CreateParagraph();
          p1.Alignment = ParagraphAlignment.LEFT;
          p1.BorderBottom = Borders.Double;

          p1.BorderTop = Borders.Double;

          p1.BorderRight = Borders.Double;

          p1.BorderLeft = Borders.Double;

          XWPFRun r1 = p1.CreateRun();
          r1.SetText("1、转写结果");
          r1.IsBold = true;//加粗

          r1.SetColor("FF0000");//红色

          //设置文本

          string[] t = Regex.Split(content, "\r\n\r\n", RegexOptions.IgnoreCase);

          foreach (var s in t)

          {

            XWPFParagraph p = document.CreateParagraph();
            // Measured in twentieths of a point, so 500 gives a first-line indent of 25 points.
            p.IndentationFirstLine = 500; // 首行缩进
            XWPFRun r = p.CreateRun();
            r.SetFontFamily("宋体", FontCharRange.CS);
            r.FontSize = 12;
            r.SetTextPosition(7); // 文本的上下间距
            r.SetText(s);

          }
          // FileMode.Create truncates an existing file, so any earlier file at path is replaced
          // rather than merged.
          using (FileStream sw = new FileStream(path, FileMode.Create))
            document.Write(sw);
        }

    /// <summary>
    /// 生成word ocr识别结果文件
    /// </summary>
    /// <param name="path">路径</param>
    /// <param name="content"> 结果集合</param>
    public static void WordWrite4Ocr(string path, string content) {
      XWPFDocument document = new XWPFDocument();
      XWPFParagraph p1 = document.CreateParagraph();
      p1.Alignment = ParagraphAlignment.LEFT;
      p1.BorderBottom = Borders.Double;

      p1.BorderTop = Borders.Double;

      p1.BorderRight = Borders.Double;

      p1.BorderLeft = Borders.Double;

      XWPFRun r1 = p1.CreateRun();
      r1.SetText("1、识别结果");
      r1.IsBold = true;//加粗

      r1.SetColor("FF0000");//红色

      //设置文本

      string[] t = Regex.Split(content, "\r\n\r\n", RegexOptions.IgnoreCase);

      // Uses the same per-block formatting as WordWrite, so both outputs look alike apart from the
      // heading text.
      foreach (var s in t) {

        XWPFParagraph p = document.CreateParagraph();
        p.IndentationFirstLine = 500; // 首行缩进
        XWPFRun r = p.CreateRun();
        r.SetFontFamily("宋体", FontCharRange.CS);
        r.FontSize = 12;
        r.SetTextPosition(7); // 文本的上下间距
        r.SetText(s);

      }
      using (FileStream sw = new FileStream(path, FileMode.Create))
        document.Write(sw);
    }

        public static void WordAppend4Ocr(string path,string content)
        {

          // The whole document is parsed into memory here. It must finish before the same path is
          // reopened below with FileMode.Create, which empties the file.
          XWPFDocument document = new XWPFDocument(new FileStream(path, FileMode.Open, FileAccess.Read));
          string[] t = Regex.Split(content, "\r\n\r\n", RegexOptions.IgnoreCase);

          foreach (var s in t)
          {
            // CreateParagraph adds each block after the existing body content, so the new text
            // follows what was already there.
            XWPFParagraph p = document.CreateParagraph();
            p.IndentationFirstLine = 500;// 首行缩进
            XWPFRun r = p.CreateRun();
            r.SetFontFamily("宋体", FontCharRange.CS);
            r.FontSize = 12;
            r.SetTextPosition(7); // 文本的上下间距
            r.SetText(s);
          }

          using (FileStream sw = new FileStream(path, FileMode.Create))
          {
            document.Write(sw);
            sw.Flush();
            sw.Close();
          }
        }
    }
}
