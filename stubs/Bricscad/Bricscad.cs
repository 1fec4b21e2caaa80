// Plain stand-in for BricsCAD: the part of its .NET API that SurfSculptX calls, and the host that
// loads a plug-in and runs a command. There is no modelling kernel: a sculpt keeps its bodies.
using System.Reflection;
using Bricscad.EditorInput;
using Teigha.DatabaseServices;
using Teigha.Runtime;

namespace Teigha.Runtime
{
    public enum CommandFlags { UsePickSet = 2 }

    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName, CommandFlags flags) => GlobalName = globalName;
        public string GlobalName { get; }
    }
}

namespace Teigha.Geometry
{
    public struct Point3d;
}

namespace Teigha.DatabaseServices
{
    public enum OpenMode { ForRead, ForWrite }
    public enum DxfCode { Start = 0, Operator = -4 }
    public record TypedValue(int TypeCode, object Value);
    public record struct ObjectId(DBObject Object);
    public class IntegerCollection(int capacity) : List<int>(capacity);
    public class DBObject;

    public class Entity(string type) : DBObject
    {
        public string Type => type;
        public string Color;
        public bool IsErased, IsDisposed;
        internal bool InDatabase;
        public object Clone() => new Entity(type);
        public void Erase() => IsErased = InDatabase ? true : throw new InvalidOperationException("Not in a database");
        public void Dispose() => IsDisposed = true;
        /// <summary>
        /// Ignores the database and sets BYLAYER, whereas BricsCAD takes the drawing's current
        /// colour.
        /// </summary>
        public void SetDatabaseDefaults(Database db) => Color = "BYLAYER";
    }

    public class Solid3d() : Entity("3DSOLID")
    {
        public Entity[] Bodies = [];
        public void CreateSculptedSolid(Entity[] bodies, IntegerCollection faces) => Bodies = bodies;
    }

    public class BlockTable(BlockTableRecord modelSpace) : DBObject
    {
        /// <summary>
        /// Every name gives model space here, where BricsCAD throws for a name the table lacks.
        /// </summary>
        public ObjectId this[string name] => new(modelSpace);
    }

    public class BlockTableRecord : DBObject
    {
        public const string ModelSpace = "*Model_Space";
        public readonly List<Entity> Entities = [];
        public ObjectId AppendEntity(Entity entity) { entity.InDatabase = true; Entities.Add(entity); return new(entity); }
    }

    public class Database
    {
        public readonly BlockTableRecord ModelSpace = new();
        public string Cecolor = "BYLAYER";
        public ObjectId BlockTableId => new(new BlockTable(ModelSpace));
        public TransactionManager TransactionManager = new();
    }

    public class TransactionManager { public Transaction StartTransaction() => new(); }

    public class Transaction
    {
        /// <summary>
        /// The open mode is ignored and Commit does nothing in this stub, while BricsCAD opens
        /// objects in that mode and Commit writes the changes.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode) => id.Object;
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { }
        public void Commit() { }
        public void Dispose() { }
    }
}

namespace Bricscad.EditorInput
{
    public enum PromptStatus { OK, Error }
    public class PromptSelectionOptions { public string MessageForAdding; }
    public record SelectionFilter(TypedValue[] Values);
    public class SelectionSet(ObjectId[] ids) { public ObjectId[] GetObjectIds() => ids; }
    public record PromptSelectionResult(PromptStatus Status, SelectionSet Value);

    public class Editor
    {
        ObjectId[] picked = [];
        public void SetImpliedSelection(ObjectId[] ids) => picked = ids;

        /// <summary>
        /// Never prompts and ignores the options; an entity passes only if its type equals a
        /// DxfCode.Start value exactly, whereas BricsCAD also honours wildcards, comma lists and
        /// operator groups.
        /// </summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            var ids = picked.Where(id => filter.Values.Any(v => v.TypeCode == (int)DxfCode.Start
                && v.Value.Equals(((Entity)id.Object).Type))).ToArray();
            return new(ids.Length > 0 ? PromptStatus.OK : PromptStatus.Error, new(ids));
        }
    }
}

namespace Bricscad.ApplicationServices
{
    public class Document { public Database Database = new(); public Editor Editor = new(); }
    public class DocumentCollection { public Document MdiActiveDocument; }

    public static class Application
    {
        public static DocumentCollection DocumentManager = new();

        // A new active drawing holding one entity of each DXF type, all of them picked.
        public static Document Open(params string[] types)
        {
            var doc = DocumentManager.MdiActiveDocument = new();
            doc.Editor.SetImpliedSelection(types.Select(t => doc.Database.ModelSpace.AppendEntity(new(t))).ToArray());
            return doc;
        }

        // PLUGIN.dll COMMAND TYPE...: draw and pick, NETLOAD, run the command, print model space.
        static void Main(string[] args)
        {
            var doc = Open(args[2..]);
            var command = Assembly.LoadFrom(args[0]).GetTypes().SelectMany(t => t.GetMethods()).First(m =>
                m.GetCustomAttribute<CommandMethodAttribute>()?.GlobalName.Equals(args[1], StringComparison.OrdinalIgnoreCase) == true);
            command.Invoke(Activator.CreateInstance(command.DeclaringType), null);
            foreach (var e in doc.Database.ModelSpace.Entities)
                Console.WriteLine(e is Solid3d s ? $"{e.Type} {e.Color} from {string.Join(" ", s.Bodies.Select(b => b.Type))}" : e.Type);
        }
    }
}
