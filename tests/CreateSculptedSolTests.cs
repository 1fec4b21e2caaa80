/*
 * Tests the sculpt command against the stub host: Application.Open draws one entity per type and
 * picks them all, then the command's method is called directly and model space is inspected.
 */
using System.Linq;
using Bricscad.ApplicationServices;
using Teigha.DatabaseServices;
using Xunit;

namespace SurfSculptX.Tests
{
    public class CreateSculptedSolTests
    {
        [Fact]
        public void SculptsClonesOfPickedBodiesIntoSolidInCurrentColour()
        {
            Document doc = Application.Open("PLANESURFACE", "NURBSURFACE", "3DSOLID", "LINE");
            doc.Database.Cecolor = "RED";
            Entity[] picked = doc.Database.ModelSpace.Entities.ToArray();

            new CreateSculptedSol().createSculpted();

            // Except drops the drawn entities, so the single leftover is what the command
            // appended.
            Solid3d solid = Assert.IsType<Solid3d>(Assert.Single(doc.Database.ModelSpace.Entities.Except(picked)));
            Assert.Equal("RED", solid.Color);
            Assert.Equal(new[] { "PLANESURFACE", "NURBSURFACE", "3DSOLID" }, solid.Bodies.Select(b => b.Type));
            // The bodies must be disposed clones, not the picked originals.
            Assert.All(solid.Bodies, b => Assert.True(b.IsDisposed && !picked.Contains(b)));
            Assert.All(picked, e => Assert.False(e.IsErased));
        }

        [Fact]
        public void AddsNothingWhenFilterLeavesNoEntity()
        {
            // Only a LINE is drawn, so nothing passes the type filter and model space must stay
            // unchanged.
            Document doc = Application.Open("LINE");

            new CreateSculptedSol().createSculpted();

            Assert.Single(doc.Database.ModelSpace.Entities);
        }
    }
}
