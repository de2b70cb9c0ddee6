/*
 * Writes a landscape A4 PDF report to the desktop: a name line, a rule, the score text from
 * Data.ResultData and a three-column table of each block's answers. CreatePdf loads fonts and
 * colours, picks an unused file name, builds the document and stores its path, which OpenPdf then
 * opens, so CreatePdf must run first.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.draw;
using System;
using System.IO;
using UnityEngine;
using Font = iTextSharp.text.Font;

public class PDFCreator
{
    private Font font20;
    private Font font16;
    private Font font10;
    private BaseColor black;
    private BaseColor green;
    private BaseColor red;

    /// <summary>
    /// Set by CreatePdf and read by OpenPdf, so OpenPdf opens the most recently created report.
    /// </summary>
    private string path;


    public string CreatePdf(string _name, string _surname, string _class)
    {

        InitStyle();
        DateTime currentTime = DateTime.Now;
        // Month and day are not zero-padded, and the name has no extension because PathCheck adds
        // it.
        string FileName = _name + " " + _surname + " " + _class + " " + currentTime.Year.ToString() + "-" + currentTime.Month.ToString() + "-" + currentTime.Day.ToString();
        path = PathCheck(Environment.GetFolderPath(Environment.SpecialFolder.Desktop, Environment.SpecialFolderOption.Create), FileName);

        Document document = new Document(iTextSharp.text.PageSize.A4.Rotate(), 10, 10, 10, 10);
        PdfWriter.GetInstance(document, new FileStream(path, FileMode.Create));
        document.Open();
        document.Add(User(_name, _surname, _class));
        document.Add(Line);
        document.Add(Score());
        document.Add(Table());

        document.Close();
        return path;
    }

    public void OpenPdf()
    {

        // Prefixes the saved path with a file URL scheme so the system opens the report in its
        // default viewer.
        Application.OpenURL("file:///" + path);

    }



    #region Init
    private void InitStyle()
    {
        string path = string.Format(UnityEngine.Application.streamingAssetsPath + "/Fonts/{0}", "segoeui.ttf");
        // Without the font file the method returns before setting any font or colour field.
        if (!File.Exists(path))
        {
            return;
        }
        FontFactory.Register(path, "segoeui");
        // Identity-H encoding with embedding lets accented characters in names and answers appear
        // in the PDF.
        font20 = FontFactory.GetFont("segoeui", "Identity-H", true, 20f);
        font16 = FontFactory.GetFont("segoeui", "Identity-H", true, 16f);
        font10 = FontFactory.GetFont("segoeui", "Identity-H", true, 10f);
        black = new BaseColor(73, 83, 93);
        green = new BaseColor(108, 150, 66);
        red = new BaseColor(177, 1, 1);

    }
    #endregion

    #region Content

    Paragraph User(string _name, string _surname, string _class)
    {
        return new Paragraph(_name + " " + _surname + " " + _class, font10);
    }
    Paragraph Line
    {
        get
        {
            Chunk linebreak = new Chunk(new LineSeparator(0.0F, 100.0F, BaseColor.Black, Element.ALIGN_LEFT, 1));
            return new Paragraph(linebreak);
        }
    }



    Paragraph Score()
    {
        string text = Data.ResultData.percentage;

        Paragraph p = new Paragraph(text, font20);
        p.Alignment = Element.ALIGN_CENTER;
        return p;
    }

    #endregion

    #region Table

    private PdfPTable Table()
    {
        // These are relative widths: each answer column gets 4/9 of the table width and the result
        // column 1/9.
        float[] widths = new float[] { 4, 4, 1 };
        PdfPTable table = new PdfPTable(widths);
        table.HorizontalAlignment = Element.ALIGN_CENTER;
        table.SpacingBefore = 50.0f;

        //---QUESTION LOOP---
        foreach (var block in Data.ResultData.Blocks)
        {
            // Each block starts with a header row spanning all three columns, followed by one row
            // per case.
            table.AddCell(AnswerHeader(block.Name));
            foreach (var quest in block.Cases)
            {

                // The three cells of a case fill exactly one row, in the order actual answer,
                // right answer, result.
                AnswerInfo(table, quest.Actual, 1);
                AnswerInfo(table, quest.Right, 1);
                AnswerInfo(table, quest.Result, 1);

            }
        }
        return table;
    }


    private PdfPCell AnswerHeader(string label)
    {
        PdfPCell cell = new PdfPCell { Colspan = 3 };

        cell.HorizontalAlignment = Element.ALIGN_CENTER; //0=Left, 1=Centre, 2=Right
        cell.MinimumHeight = 30f;
        cell.Border = 0;
        cell.BorderWidth = 0f;
        cell.PaddingLeft = 0f;


        string text = string.Format("{0}", label);
        cell.AddElement(new Paragraph(text, font16));

        return cell;
    }

    private void AnswerInfo(PdfPTable table, string element, int depth)
    {
        PdfPCell cell = new PdfPCell();

        cell.Border = 0;
        cell.BorderWidth = 0f;
        // Depth 1 indents the cell text by 25 points.
        cell.PaddingLeft = depth * 25;

        // font is the same object as font10, so the colour set here applies to every later use of
        // font10.
        Font font = font10;

        font.Color = black;

        // Null or empty values still add an empty cell, so the row keeps its three columns.
        if (element != null && element != "")
        {
            Paragraph p = new Paragraph(element, font10);
            cell.AddElement(p);
            table.AddCell(cell);
        }
        else
        {
            Paragraph p = new Paragraph("", font);
            cell.AddElement(p);
            table.AddCell(cell);
        }

    }
    #endregion

    //Kontrola existence souboru, pokud existuje k nazvu se přidá (X)
    private string PathCheck(string directory, string fileName)
    {
        string path = System.IO.Path.Combine(directory, fileName + ".pdf");
        System.IO.FileInfo file = new System.IO.FileInfo(path);
        var count = 0;
        var temp = fileName;

        // If X.pdf exists, this tries X(1).pdf, then X(2).pdf, always building from the original
        // name kept in temp.
        while (file.Exists)
        {
            count++;
            fileName = temp + "(" + count.ToString() + ")";
            path = System.IO.Path.Combine(directory, fileName + ".pdf");
            file = new System.IO.FileInfo(path);
        }
        return path;
    }
}
