using System;
using System.Globalization;
using System.IO;
using Melmedex.Prireza.Edb;
using Melmedex.Prireza.Edb.Cell;

// The native store and ErrorManager are process-wide: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Melmedex.Prireza.Tests
{
    /// <summary>A database in a fresh temporary folder with one circuit cell; closed and removed on Dispose.</summary>
    public sealed class TestDb : IDisposable
    {
        public TestDb(string cellName = "top")
        {
            Folder = Path.Combine(Path.GetTempPath(), "edbtest-" + Guid.NewGuid().ToString("N"));
            Db = Database.Create(Folder);
            Cell = Cell.Create(Db, CellType.CircuitCell, cellName);
            Layout = Cell.GetLayout();
        }

        public string Folder { get; }
        public Database Db { get; }
        public Cell Cell { get; }
        public Layout Layout { get; }

        public void Dispose()
        {
            if (!Db.IsNull())
                Db.Close();
            Database.Delete(Folder);
        }
    }

    /// <summary>Runs the code inside under a culture whose decimal separator is a comma; restores the culture on Dispose.</summary>
    public sealed class CommaDecimalCulture : IDisposable
    {
        readonly CultureInfo m_Saved = CultureInfo.CurrentCulture;

        public CommaDecimalCulture() => CultureInfo.CurrentCulture = new CultureInfo("de-DE");

        public void Dispose() => CultureInfo.CurrentCulture = m_Saved;
    }
}
