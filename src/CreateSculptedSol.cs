/*
 * Prompts for surfaces and 3D solids (or uses the pick set), clones each selected entity, and
 * builds one sculpted solid from the space the clones enclose. The new solid is added to model
 * space with database defaults and the current color. All of this happens in one transaction,
 * which commits only if every step succeeds. The selected originals are opened read-only, and the
 * clones are disposed after use.
 */
using System.Collections.Generic;
using System.Linq;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.Runtime;
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;

namespace SurfSculptX
{
    public class CreateSculptedSol
    {

        [CommandMethod("SURFSCULPTX", CommandFlags.UsePickSet)]
        public void createSculpted()
        {
            Document doc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            Transaction tr = db.TransactionManager.StartTransaction();

            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.MessageForAdding = "Select enclosing Surfaces and Solids ";
            // The filter ORs entity type names, so only the listed surface kinds and 3DSOLID can
            // be selected.
            TypedValue[] tValue = new TypedValue[]
            {
            new TypedValue((int)DxfCode.Operator, "<OR"),
            new TypedValue((int)DxfCode.Start, "SURFACE"),
            new TypedValue((int)DxfCode.Start, "SWEPTSURFACE"),
            new TypedValue((int)DxfCode.Start, "LOFTEDSURFACE"),
            new TypedValue((int)DxfCode.Start, "PLANESURFACE"),
            new TypedValue((int)DxfCode.Start, "REVOLVEDSURFACE"),
            new TypedValue((int)DxfCode.Start, "EXTRUDEDSURFACE"),
            new TypedValue((int)DxfCode.Start, "NURBSURFACE"),
            new TypedValue((int)DxfCode.Start, "3DSOLID"),
            new TypedValue((int)DxfCode.Operator, "OR>")
            };

            PromptSelectionResult pr = ed.GetSelection(pso, new SelectionFilter(tValue));
            // Any status other than OK, such as a cancel, disposes the unused transaction and ends
            // the command.
            if (pr.Status != PromptStatus.OK)
            {
                tr.Dispose();
                return;
            }
            else
            {
                ObjectId[] objIds = pr.Value.GetObjectIds();

                Solid3d solido = new Solid3d();
                 Entity ent;
                List<Entity> entList = new List<Entity>();
                // This is passed to CreateSculptedSolid without any values being added to it.
                IntegerCollection intCol = new IntegerCollection(objIds.Length);

                BlockTable blkTbl = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord btRec = tr.GetObject(blkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                try
                {
                    for (int i = 0; i < objIds.Length; i++)
                    {
                        ent = tr.GetObject(objIds[i], OpenMode.ForRead) as Entity;
                        // The sculpt works on clones rather than the database objects themselves.
                        // The clones are never added to the database, so they are disposed below.
                        entList.Add(ent.Clone() as Entity);
                    }

                    solido.CreateSculptedSolid(entList.ToArray(), intCol);
                    // Defaults are applied before appending. The color assignment after
                    // AddNewlyCreatedDBObject then replaces the default color with the drawing's
                    // current color.
                    solido.SetDatabaseDefaults(db);
                    btRec.AppendEntity(solido);
                    tr.AddNewlyCreatedDBObject(solido, true);
                    solido.Color = db.Cecolor;

                    tr.Commit();

                    foreach (Entity e in entList)
                    {
                        e.Dispose();
                    }
                }
                catch
                {
                    // Any failure, including a set that encloses no space, ends the command
                    // silently; the transaction is then disposed without commit, so nothing is
                    // added, and the new solid and the clones are released.
                    solido.Dispose();
                    foreach (Entity e in entList)
                        e.Dispose();
                    return;
                }
                finally
                {
                    // This runs on every path, including the return in the catch, so the
                    // transaction is always disposed.
                    tr.Dispose();
                }
            }
        }
    }
}
