using System;
using System.Linq;
using Melmedex.Prireza.Edb;
using Melmedex.Prireza.Edb.Cell;
using Melmedex.Prireza.Edb.Utility;
using Melmedex.Prireza.SimSetupData.Data;

// Creates a database in the folder given on the command line, adds a cell, a variable and an HFSS setup,
// saves, closes, opens it again and prints what it reads back.
if (args.Length != 1)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- <database folder>");
    return 1;
}

Database db = Database.Create(args[0]);
Cell cell = Cell.Create(db, CellType.CircuitCell, "board");
cell.GetVariableServer().AddVariable("trace_width", new Value("5mil"));
cell.AddSimulationSetup(new HFSSSimulationSetup(new SimSetupInfo<HFSSSimulationSettings> { Name = "hfss1" }));
db.Save();
db.Close();

db = Database.Open(args[0], false);
foreach (Cell c in db.CircuitCells)
{
    Console.WriteLine($"cell {c.GetName()}");
    VariableServer vs = c.GetVariableServer();
    foreach (string name in vs.GetAllVariableNames())
    {
        vs.GetVariableValue(name, out Value value);
        Console.WriteLine($"  variable {name} = {value} ({value.ToDouble()} m)");
    }
    foreach (SimulationSetup setup in c.SimulationSetups)
        Console.WriteLine($"  setup {setup.GetName()} ({setup.GetType()})");
}
db.Close();
return 0;
