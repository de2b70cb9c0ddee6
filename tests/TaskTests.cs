using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using iTextSharp.text.pdf;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// The task sheet of the lab (host scene LabTest, the `Lab N` start): its text, formula, image, table
// and conclusion choices, the table computing from typed values, the check and its score, the
// report (PDF, opened, mailed through the SMTP stand-in), the calculator, the formula blocks and the
// hand-built table.
public class TaskTests
{
    private const string Sheet = "LabUI/LabView/TaskPanel/Root/Scroll/Content";
    private const string Results = "LabUI/LabView/TableResultPanel";
    private const string Submit = Results + "/SubmitResultPanel";

    private static string Cell(int table, int row, int column, string kind = "Input") =>
        $"{Sheet}/Table_{table}/Row_{row}/Cell_r{row}_c{column}/{kind}";

    private static string Text(string path) => Player.Resolve(path).GetComponent<TMP_Text>().text;

    // Turns on the conclusion choice with this text (the choices come in random order).
    private static void Conclude(Run run, string text)
    {
        for (var i = 0; ; i++)
            if (Text($"{Sheet}/Conclusion(Clone)[{i}]/Label") == text)
            {
                run.Do($"click {Sheet}/Conclusion(Clone)[{i}]");
                return;
            }
    }

    private static string Check(Run run)
    {
        run.Do("click LabUI/LabView/FooterPanel/Root/Check", "wait 1");
        return run.Show(Results);
    }

    [Fact]
    public void TaskSheetShowsTextFormulaImageTableAndConclusions()
    {
        using var run = Run.Lab(3);
        var sheet = run.Show(Sheet);
        Assert.Contains("\"\\n2. Виміряти прискорення кульки, що скочується прямим жолобом.\"", sheet);
        Assert.Contains("TEXDraw  \"a = \\frac{2s}{t^2}\"", sheet);
        Assert.Contains("Text  \"a, м/с²\"", sheet);
        Assert.Contains("Label  \"Кулька скочується жолобом зі сталою швидкістю.\"", sheet);
        Assert.Equal(3, Regex.Matches(sheet, "Conclusion\\(Clone\\)").Count);
        Assert.Contains("TaskImage(Clone)  [sprite img_exp_3]", sheet);
    }

    // A task row with no name is left out and a table column with no size gets the default one;
    // the rest of the sheet is built.
    [Fact]
    public void ATaskRowWithNoNameAndAColumnWithNoSizeLeaveTheRestOfTheSheet()
    {
        var path = Data.PathData.MainBase;
        var original = File.ReadAllBytes(path);
        var written = File.GetLastWriteTimeUtc(path);
        var data = JObject.Parse(Encoding.UTF8.GetString(original));
        data["ExperimentTask"].First(t => (int)t["Id"] == 3)["name"] = null;
        data["ExpressionCellData"].First(t => (string)t["id"] == "3")["column"][1]["size"] = new JArray();
        try
        {
            File.WriteAllText(path, data.ToString());
            using var run = Run.Lab(3);
            var sheet = run.Show(Sheet);
            Assert.Contains("\"\\n1. Виміряти прискорення кульки, що скочується прямим жолобом.\"", sheet);
            Assert.Contains("Text  \"s, м\"", sheet);
        }
        finally
        {
            File.WriteAllBytes(path, original);
            File.SetLastWriteTimeUtc(path, written);
        }
    }

    // R = U / I per row, its average over every row, each row's ratio to the row above; a row
    // with no number shows "-" and counts as 0, the ratio by 0 shows "∞".
    [Fact]
    public void TableComputesRowsAverageAndRatiosFromTypedValues()
    {
        using var run = Run.Lab(11);
        run.Do($"type {Cell(11, 1, 1)} 2", $"type {Cell(11, 1, 2)} 0.5", $"type {Cell(11, 2, 1)} 4", $"type {Cell(11, 2, 2)} 1",
            $"type {Cell(11, 3, 1)} x");
        Assert.Equal(new[] { "4", "4", "-" }, new[] { 1, 2, 3 }.Select(r => Text(Cell(11, r, 3, "Text"))));
        Assert.Equal("2.667", Text(Cell(11, 2, 4, "Text")));
        Assert.Equal(new[] { "", "0.5", "∞" }, new[] { 1, 2, 3 }.Select(r => Text(Cell(11, r, 5, "Text"))));
        Assert.Equal("0.5", Text(Cell(11, 2, 6, "Text")));
    }

    [Fact]
    public void CheckWithRightValuesAndConclusionScoresFullAndCheckingAgainGivesTheSame()
    {
        using var run = Run.Lab(15);
        run.Do($"type {Cell(15, 1, 0)} 6", $"type {Cell(15, 1, 1)} 0.5");
        Conclude(run, "Потужність лампи дорівнює добутку напруги на силу струму.");
        var results = Check(run);
        Assert.Contains("Actual  \"Потужність P = 3 Вт\"\n      MarkRight  \"✓\"", results.Replace("\r", ""));
        Assert.Contains("Actual  \"Опір R = 12 Ом\"", results);
        Assert.Contains("Score  \"100 / 100\"", results);
        Assert.DoesNotContain("✗", results);
        Assert.Equal(results, Check(run));
    }

    // Three dropdown answers: one right, one wrong, one left at "-"; the wrong conclusion.
    // 70 / 3 for the right answer, truncated.
    [Fact]
    public void CheckWithWrongAndMissingAnswersShowsCorrectionsAndALowerScore()
    {
        using var run = Run.Lab(19);
        run.Do($"set {Cell(19, 1, 1, "Dropdown")} 1", $"set {Cell(19, 2, 1, "Dropdown")} 1");
        Conclude(run, "Магніт не створює струму в котушці.");
        var results = Check(run).Replace("\r", "");
        Assert.Contains("Actual  \"Магніт вводять у котушку: струм так\"\n      MarkRight", results);
        Assert.Contains("Right  \"Магніт нерухомий: струм\\nПравильна відповідь: ні\"", results);
        Assert.Contains("Actual  \"Магніт виводять з котушки: струм -\"", results);
        Assert.Contains("Actual  \"Магніт не створює струму в котушці.\"\n      Right  \"Струм у котушці виникає лише тоді", results);
        Assert.Contains("Score  \"23 / 100\"", results);
    }

    // P = 3.3 W is the top of its range [2.7, 3.3]: right; R = 3.3 Ω is below [10.8, 13.2]: wrong,
    // with the target. No conclusion: a wrong row with the right one.
    [Fact]
    public void RangeBoundsAreInclusiveAndAValueOutsideGetsTheTarget()
    {
        using var run = Run.Lab(15);
        run.Do($"type {Cell(15, 1, 0)} 3.3", $"type {Cell(15, 1, 1)} 1");
        var results = Check(run).Replace("\r", "");
        Assert.Contains("Actual  \"Потужність P = 3.3 Вт\"\n      MarkRight", results);
        Assert.Contains("Right  \"Опір R\\nПравильне значення: 12 Ом\"", results);
        Assert.Contains("Right  \"Потужність лампи дорівнює добутку напруги на силу струму.\"\n      MarkWrong", results);
        Assert.Contains("Score  \"35 / 100\"", results);
    }

    // The report: written to the desktop folder under the pupil's name, opened, and mailed with the
    // PDF attached to the receiver set in the console; a receiver that is no address is refused.
    [Fact]
    public void SubmitWritesOpensAndMailsTheReport()
    {
        var folder = Path.Combine(Run.Persistent + "-report");
        var smtp = LabServer.Smtp.Start(0, Path.Combine(folder, "mail"));
        Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", Path.Combine(folder, "desktop"));
        Environment.SetEnvironmentVariable("LAB_SMTP_SERVER", "127.0.0.1:" + ((System.Net.IPEndPoint)smtp.LocalEndpoint).Port);
        try
        {
            using var run = Run.Lab(19);
            run.Do($"set {Cell(19, 1, 1, "Dropdown")} 1", "key F12", "type ConsoleGUI(Clone)/input settings.email.receiver teacher@school.example", "key F12");
            Check(run);
            run.Do($"click {Results}/Next", "wait 1", $"type {Submit}/Name Ivan", $"type {Submit}/Surname Petrenko");
            run.Do($"type {Submit}/Class 9A", $"click {Submit}/Submit", "wait 1");

            var pdf = Path.Combine(folder, "desktop", $"Ivan Petrenko 9A {DateTime.Now.Year}-{DateTime.Now.Month}-{DateTime.Now.Day}.pdf");
            Assert.Equal("file:///" + pdf, Application.OpenedUrls.Last());
            var report = PdfText(pdf);
            Assert.StartsWith("Ivan Petrenko 9A\n23 / 100\nВиміряні значення\nМагніт вводять у котушку: струм так\n", report);
            Assert.Single(Regex.Matches(report, "Виміряні значення"));
            var mail = File.ReadAllText(Path.Combine(folder, "mail", "mail-1.eml"));
            Assert.Contains("To: teacher@school.example", mail);
            var attachment = mail.Substring(mail.IndexOf("Content-Disposition: attachment"));
            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(Convert.FromBase64String(
                string.Concat(attachment.Split('\n').Skip(2).TakeWhile(l => !l.StartsWith("--")).Select(l => l.Trim())))));

            var log = new List<string>();
            Application.LogCallback keep = (text, stack, type) => log.Add(text);
            Application.logMessageReceived += keep;
            run.Do("key F12", "type ConsoleGUI(Clone)/input settings.email.receiver teacher", "key F12",
                $"click {Results}/Next", "wait 1", $"click {Submit}/Submit", "wait 1");
            Application.logMessageReceived -= keep;
            Assert.Contains("Report not mailed: Email has incorrect format (teacher)", log);
            Assert.Single(Directory.GetFiles(Path.Combine(folder, "mail")));
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", null);
            Environment.SetEnvironmentVariable("LAB_SMTP_SERVER", null);
            smtp.Stop();
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void CalculatorAddsDividesByZeroAndClears()
    {
        const string calculator = "LabCanvas/Calculator";
        using var run = Run.Lab(3);
        run.Do("click LabCanvas/CalculatorButton");
        foreach (var key in new[] { "1", "2", "plus", "3", "equal" }) run.Do($"click {calculator}/button_{key}");
        Assert.Contains("mainText  \"15\"", run.Show(calculator));
        foreach (var key in new[] { "divide", "0", "equal" }) run.Do($"click {calculator}/button_{key}");
        Assert.Contains("mainText  \"NaN\"", run.Show(calculator));
        run.Do($"click {calculator}/button_clear");
        Assert.Contains("mainText  \"0\"", run.Show(calculator));
    }

    // √64 / 2² + sin(0) put together from the palette; in the hand-built table, speed = s / t per
    // row and the average of the speeds (an empty row's 0 left out).
    [Fact]
    public void FormulaBlocksAndHandBuiltTableCellsCompute()
    {
        const string panel = "LabCanvas/FormulaPanel/Root", formula = panel + "/Formula";
        string Number(int digit) => $"click {panel}/Palette/Numbers/ElementButton(Clone)[{digit}]";
        string Operator(string op) => $"click {panel}/Palette/Operators/ElementButton(Clone)[" +
                                      Array.IndexOf(new[] { "+", "-", "*", "(", ")", "sin(", "Division", "Radical", "Square", "=" }, op) + "]";
        using var run = Run.Lab(3);
        run.Do("click LabCanvas/FormulaButton", Operator("Division"), $"click {formula}/Division/Top", Operator("Radical"),
            $"click {formula}/Division/Top/Radical/Radicand", Number(6), Number(4), $"click {formula}/Division/Bottom", Number(2),
            Operator("Square"), $"click {formula}", Operator("+"), Operator("sin("), Number(0), Operator(")"), Operator("="));
        Assert.Contains("Result  \"2\"", run.Show(panel));
        run.Do(Operator("+"), Operator("Radical"), Operator("+"), Number(1), Operator("="));   // an empty radical is 0
        Assert.Contains("Result  \"3\"", run.Show(panel));

        run.Do($"type {panel}/Table/Row1/s1 3", $"type {panel}/Table/Row1/t1 2", $"type {panel}/Table/Row2/s2 4", $"type {panel}/Table/Row2/t2 2");
        var table = run.Show(panel + "/Table").Replace("\r", "");
        Assert.Contains("v\n      Text  \"1.5\"", table);
        Assert.Contains("Average\n    Text  \"1.75\"", table);
    }

    // The text a PDF page shows: the glyphs of each string mapped back to characters through the
    // fonts' ToUnicode tables, a line per string.
    private static string PdfText(string path)
    {
        var reader = new PdfReader(path);
        var map = new Dictionary<int, char>();
        var fonts = reader.GetPageN(1).GetAsDict(PdfName.Resources).GetAsDict(PdfName.Font);
        foreach (var key in fonts.Keys)
        {
            if (!(PdfReader.GetPdfObject(fonts.GetAsDict(key).Get(PdfName.Tounicode)) is PrStream cmap)) continue;
            foreach (Match m in Regex.Matches(Encoding.ASCII.GetString(PdfReader.GetStreamBytes(cmap)), @"<(\w{4})>\s*<(\w{4})>\s*<(\w{4})>"))
                for (int g = Convert.ToInt32(m.Groups[1].Value, 16), c = Convert.ToInt32(m.Groups[3].Value, 16); g <= Convert.ToInt32(m.Groups[2].Value, 16); g++, c++)
                    map[g] = (char)c;
        }
        var text = new StringBuilder();
        var parser = new PdfContentParser(new PrTokeniser(reader.GetPageContent(1)));
        var operands = new List<PdfObject>();
        while (parser.Parse(operands).Count > 0)
            foreach (var s in operands.OfType<PdfString>().Concat(operands.OfType<PdfArray>().SelectMany(a => a.ArrayList.OfType<PdfString>())))
            {
                var b = s.GetOriginalBytes();
                for (var i = 0; i + 1 < b.Length; i += 2) text.Append(map.GetValueOrDefault(b[i] << 8 | b[i + 1], '?'));
                text.Append('\n');
            }
        return text.ToString();
    }
}
