/*
 * CSVParser is checked as it turns CSV text into dictionaries of row objects: ParseCSV fills
 * public fields, ParseCSV_2 fills properties, and each row is stored under the joined values of
 * its key members. Each test appends rows to the shared HEADER, parses them, then checks the
 * stored values and the messages EngineTest gathered in Errors. A bad cell ends the parse, and the
 * rows read before it are kept. Two tests set a German culture, which writes a decimal comma, to
 * check that dot decimals still parse; Dispose puts the captured culture back.
 */
using System.Globalization;
using Xunit;

namespace CommonFramework.Tests
{
    public enum E_GRADE
    {
        COMMON,
        RARE,
    }

    /// <summary>
    /// The header names list and sold differ from counts and isSold, yet those members get the
    /// values, so cells reach members by order; memo takes its column but is expected to stay null.
    /// </summary>
    public class ItemFieldRow
    {
        [CSVTableKeyField]
        public int id;
        [CSVTableKeyField]
        public string code;
        [CSVColumnIgnoreField]
        public string memo;
        public int[] counts;
        public E_GRADE grade;
        public string text;
        public float rate;
        public bool isSold;
        public float[] weights;
    }

    /// <summary>
    /// ParseCSV_2 reads this row: its fourth column holds an enum array, and it has no member for
    /// the weights column.
    /// </summary>
    public class ItemPropertyRow
    {
        [CSVTableKeyProperty]
        public int Id { get; set; }
        [CSVTableKeyProperty]
        public string Code { get; set; }
        [CSVColumnIgnoreProperty]
        public string Memo { get; set; }
        public E_GRADE[] Grades { get; set; }
        public E_GRADE Grade { get; set; }
        public string Text { get; set; }
        public float Rate { get; set; }
        public bool IsSold { get; set; }
    }

    public class CSVParserTests : EngineTest
    {
        private const string HEADER = "id,code,memo,list,grade,text,rate,sold,weights\r\n";

        /// <summary>
        /// Captured when the test object is built, before any test changes it, so later tests do
        /// not run under de-DE.
        /// </summary>
        private readonly CultureInfo m_culture = CultureInfo.CurrentCulture;

        public override void Dispose()
        {
            CultureInfo.CurrentCulture = m_culture;
            base.Dispose();
        }

        [Fact]
        public void ParseCSVFillsTheFieldsOfEachRowUnderItsJoinedKey()
        {
            // Dot-decimal numbers on a device whose culture writes a decimal comma.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // Row 1 quotes its list cells because they hold commas, and its text NONE is expected
            // to become an empty string. Row 2 gives an empty list "[]", which becomes null, has
            // no weights cell, and has a text whose backslash-n must become a newline.
            string csv = HEADER
                + "1,a,skip me,\"[1, 2]\",RARE,NONE,1.5,true,\"[0.5, 2.25]\"\r\n"
                + "2,b,skip,[],COMMON,\"Hello, world\\nbye\",0.25,False\r\n";

            var table = CSVParser.Instance.ParseCSV<ItemFieldRow>(csv);

            // The key joins id and code with nothing between them: 1 and a give "1a".
            Assert.Equal(new[] { "1a", "2b" }, table.Keys);
            ItemFieldRow first = table["1a"];
            Assert.Null(first.memo);
            Assert.Equal(new[] { 1, 2 }, first.counts);
            Assert.Equal(E_GRADE.RARE, first.grade);
            Assert.Equal(string.Empty, first.text);
            Assert.Equal(1.5f, first.rate);
            Assert.True(first.isSold);
            Assert.Equal(new[] { 0.5f, 2.25f }, first.weights);
            ItemFieldRow second = table["2b"];
            Assert.Null(second.counts);
            Assert.Equal("Hello, world\nbye", second.text);
            Assert.False(second.isSold);
        }

        [Fact]
        public void ParseCSVStopsAtABadCellAndKeepsTheRowsBeforeIt()
        {
            string csv = HEADER
                + "1,a,m,[1],RARE,x,1,true\n"
                + "2,b,m,[one],RARE,x,1,true\n"
                + "3,c,m,[3],RARE,x,1,true\n";

            var table = CSVParser.Instance.ParseCSV<ItemFieldRow>(csv);

            Assert.Equal(new[] { "1a" }, table.Keys);
            // Rows count from 1 after the header and a column is named by member and type; row 2's
            // "[one]" stops the parse, so row 1 stays and row 3 is never read.
            Assert.Contains("[CSVParser Exception] Row[2] Column[counts/Int32[]], But CSVData[[one]]", Errors);
        }

        [Fact]
        public void ParseCSVKeepsTheFirstRowOfADuplicateKey()
        {
            string csv = HEADER + "1,a,m,[1],RARE,first,1,true\n1,a,m,[1],RARE,second,1,true\n";

            var table = CSVParser.Instance.ParseCSV<ItemFieldRow>(csv);

            Assert.Equal("first", table["1a"].text);
            Assert.Contains("[CSVParser Exception] Row[2] Key[1a] Already Exists", Errors);
        }

        [Fact]
        public void ParseCSV2FillsTheProperties()
        {
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            string csv = HEADER + "7,z,skip,\"[RARE, COMMON]\",RARE,\"a, b\",2.5,TRUE\n";

            var table = CSVParser.Instance.ParseCSV_2<ItemPropertyRow>(csv);

            ItemPropertyRow row = table["7z"];
            Assert.Null(row.Memo);
            Assert.Equal(new[] { E_GRADE.RARE, E_GRADE.COMMON }, row.Grades);
            Assert.Equal(E_GRADE.RARE, row.Grade);
            Assert.Equal("a, b", row.Text);
            Assert.Equal(2.5f, row.Rate);
            Assert.True(row.IsSold);
        }

        [Fact]
        public void ParseCSV2StopsAtABadEnumCell()
        {
            string csv = HEADER + "7,z,m,[RARE],EPIC,t,2.5,true\n";

            var table = CSVParser.Instance.ParseCSV_2<ItemPropertyRow>(csv);

            Assert.Empty(table);
            Assert.Contains("[CSVParser Exception] Row[1] Column[Grade/E_GRADE], But CSVData[EPIC]", Errors);
        }
    }
}
