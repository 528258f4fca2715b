/*
 * Exercises the engine's level objects end to end. The first class needs no graphics device and
 * covers octree queries over pawns, particle emission and expiry, animation playback and transform
 * packing. The second class joins the shared "Game" collection and uses real content: it covers
 * layered animation clips on an actor, pushing an actor out of a static pawn, and path search over
 * a navigation mesh. Tests that start workers through LoadContent always call UnloadContent in a
 * finally block, so a failed assert still stops them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardaVo;
using Microsoft.Xna.Framework;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Pawns, particles and animation as the engine's logic joins them; no device needed.
    /// </summary>
    public class LevelObjectTests
    {
        /// <summary>
        /// The total game time is fixed at one second, so successive steps differ only in their
        /// elapsed span.
        /// </summary>
        private static GameTime Step(double seconds)
        {
            return new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(seconds));
        }

        [Fact]
        public void OctreeFindsPawnsOfEveryShapeByEveryQueryShape()
        {
            // Sixteen small pawns, two in each octant, cycling box, sphere and oriented box; the
            // pawns sit on the diagonals, so no two share a column or row.
            BDEOctree octree = new BDEOctree();
            List<BDEPawn> pawns = new List<BDEPawn>();
            for (int i = 0; i < 16; i++)
            {
                // The index modulo 3 rotates the pawn's bounding type, so every shape is spread
                // across the octants. Each pawn still receives all three volumes, whichever type
                // it reports.
                BDELevelObject.BoundingType type = i % 3 == 0 ? BDELevelObject.BoundingType.AxisAlignedBox
                    : i % 3 == 1 ? BDELevelObject.BoundingType.Sphere : BDELevelObject.BoundingType.ObjectAlignedBox;
                BDEPawn pawn = new BDEPawn("Box", type);
                pawn.SetAABoundingBox(new BoundingBox(-Vector3.One, Vector3.One));
                pawn.SetBoundingSphere(new BoundingSphere(Vector3.Zero, 1));
                pawn.SetOOBoundingBox(new BDEObjectOrientedBoundingBox(Vector3.Zero, Vector3.One, Quaternion.CreateFromAxisAngle(Vector3.Up, 0.5f)));
                // Bits 0 to 2 of the index pick the sign on each axis, which gives the octant.
                // Indices i and i + 8 differ only in bit 3, so they share an octant.
                Vector3 sign = new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1);
                // Distances run from 40 (i = 0) to 70 (i = 15) on every axis. Each pawn is
                // therefore a unique multiple of its sign vector, and none lies near the origin.
                pawn.Position = sign * (40 + 2 * i);
                pawn.Loaded = true;
                pawns.Add(pawn);
            }
            // Distribute places the pawns before LoadContent starts the octree.
            octree.Distribute(ref pawns);
            octree.LoadContent();
            try
            {
                // More than ten pawns split the root, and the eight children fill it, so every
                // pawn moves into a child.
                Assert.All(pawns, p => Assert.NotSame(octree, p.MyLeaf));

                List<BDECollisionResult> results = new List<BDECollisionResult>();
                // Every query reuses one results list and reduces the results to their colliding
                // objects. The assertions compare that array with the single expected pawn, in
                // order.
                Func<BDELevelObject.BoundingType, object, BDELevelObject[]> hits = (type, volume) =>
                {
                    octree.CheckForCollisions(type, volume, ref results);
                    return results.Select(r => r.CollisionObject).ToArray();
                };
                BDEObjectOrientedBoundingBox obb = new BDEObjectOrientedBoundingBox(Vector3.Zero, new Vector3(3), Quaternion.CreateFromAxisAngle(Vector3.Up, 0.7f));
                BDEObjectOrientedBoundingBox obbAt = obb;
                obbAt.Center = pawns[2].Position + new Vector3(2, 0, 0);
                Vector3 eye = pawns[4].Position + new Vector3(0, 0, 20);

                // Pawn 0 sits at (-40, -40, -40), so the sphere is centred at (-39, -39, -39). Its
                // nearest neighbour in the same octant, pawn 8, is at -56 on each axis, far beyond
                // the radius of 1.5.
                Assert.Equal(new BDELevelObject[] { pawns[0] }, hits(BDELevelObject.BoundingType.Sphere, new BoundingSphere(pawns[0].Position + Vector3.One, 1.5f)));
                // Pawn 1 sits at (42, -42, -42). The query box spans from there to 45 on each
                // axis, covering only that pawn's corner region.
                Assert.Equal(new BDELevelObject[] { pawns[1] }, hits(BDELevelObject.BoundingType.AxisAlignedBox, new BoundingBox(pawns[1].Position, pawns[1].Position + new Vector3(3))));
                // Pawn 2 sits at (-44, 44, -44). The query box is shifted 2 along X, and its
                // half-extent of 3 still reaches the pawn.
                Assert.Equal(new BDELevelObject[] { pawns[2] }, hits(BDELevelObject.BoundingType.ObjectAlignedBox, obbAt));
                // Pawn 3 sits at (46, 46, -46). The ray starts 30 above it and points down the
                // column. Since no other pawn has x = 46 and z = -46, only pawn 3 is hit.
                Assert.Equal(new BDELevelObject[] { pawns[3] }, hits(BDELevelObject.BoundingType.Ray, new Ray(pawns[3].Position + new Vector3(0, 30, 0), Vector3.Down)));
                // The eye is 20 in front of pawn 4 at (-48, -48, 48). The 10-degree view reaches
                // only 30 deep, a narrow cone that holds just that pawn.
                Assert.Equal(new BDELevelObject[] { pawns[4] }, hits(BDELevelObject.BoundingType.Frustum, new BoundingFrustum(Matrix.CreateLookAt(eye, pawns[4].Position, Vector3.Up)
                    * Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(10), 1, 1, 30))));

                // The same shapes away from every pawn find nothing.
                Assert.Empty(hits(BDELevelObject.BoundingType.Sphere, new BoundingSphere(Vector3.Zero, 5)));
                // The ±5 box and the radius-5 sphere at the origin stop 35 short of the nearest
                // pawn coordinate of 40.
                Assert.Empty(hits(BDELevelObject.BoundingType.AxisAlignedBox, new BoundingBox(new Vector3(-5), new Vector3(5))));
                Assert.Empty(hits(BDELevelObject.BoundingType.ObjectAlignedBox, obb));
                // A ray along +X from the origin keeps y = z = 0, and every pawn lies at least 40
                // off that line.
                Assert.Empty(hits(BDELevelObject.BoundingType.Ray, new Ray(Vector3.Zero, Vector3.UnitX)));
                // Looking along +X from the origin, the far plane at 30 ends before the nearest
                // pawn distance of 40.
                Assert.Empty(hits(BDELevelObject.BoundingType.Frustum, new BoundingFrustum(Matrix.CreateLookAt(Vector3.Zero, Vector3.UnitX, Vector3.Up)
                    * Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(10), 1, 1, 30))));
            }
            finally
            {
                // The collision workers end without Thread.Abort.
                octree.UnloadContent();
            }
        }

        /// <summary>
        /// Puff caps the buffer at five particles, each living one second. Emit sets how many
        /// particles the next update adds, and CreateMoreParticles counts it back to zero.
        /// </summary>
        private class Puff : BDEParticle
        {
            public int Emit;

            public Puff()
            {
                Settings.MaxParticles = 5;
                Settings.Duration = TimeSpan.FromSeconds(1);
            }

            public override void CreateMoreParticles(GameTime gameTime)
            {
                for (; Emit > 0; Emit--)
                    AddParticle(Vector3.Zero, Vector3.Up);
            }
        }

        [Fact]
        public void ParticlesAreEmittedAgeAndRetire()
        {
            Puff puff = new Puff();
            puff.Emit = 10;
            // Ten requests fill the four usable slots, because the buffer caps at five and keeps
            // one slot free.
            puff.Update(Step(0.1), false, false);
            // The circular buffer keeps one slot free, so a full buffer drops the rest.
            Assert.Equal(4, puff.LiveParticles);

            // After 0.6 s in total, every particle is still younger than its one-second duration.
            puff.Update(Step(0.5), false, false);
            Assert.Equal(4, puff.LiveParticles);

            // At 1.2 s the particles have outlived the duration, so all four retire.
            puff.Update(Step(0.6), false, false);
            Assert.Equal(0, puff.LiveParticles);

            // A retired buffer accepts new particles, so a single emission shows as one live
            // particle.
            puff.Emit = 1;
            puff.Update(Step(0.1), false, false);
            Assert.Equal(1, puff.LiveParticles);
        }

        [Fact]
        public void AnimationPlayerAdvancesAndWrapsAtTheClipDuration()
        {
            Matrix raised = Matrix.CreateTranslation(0, 2, 0);
            // A one-second clip for bone 0: identity from the start, then the raised matrix from
            // 0.5 s.
            BDEAnimationClip clip = new BDEAnimationClip(TimeSpan.FromSeconds(1), new List<BDEKeyframe>
            {
                new BDEKeyframe(0, TimeSpan.Zero, Matrix.Identity),
                new BDEKeyframe(0, TimeSpan.FromSeconds(0.5), raised),
            });
            // There is one bone, whose parent index is -1, and whose two matrix lists hold only
            // identity. The expected skin transform is therefore the keyframe matrix itself.
            BDESkinningData data = new BDESkinningData(new Dictionary<string, BDEAnimationClip> { { "Lift", clip } },
                new List<Matrix> { Matrix.Identity }, new List<Matrix> { Matrix.Identity }, new List<int> { -1 });
            BDEAnimationPlayer player = new BDEAnimationPlayer(data);
            player.StartClip(clip, "Lift");

            // At 0.6 s the latest keyframe is the raised one, at 0.5 s.
            player.Update(TimeSpan.FromSeconds(0.6), true, 1, Matrix.Identity);
            Assert.Equal(0.6, player.CurrentTime.TotalSeconds, 3);
            Assert.Equal(raised, player.GetSkinTransforms()[0]);

            // 1.2 s wraps to 0.2 s, before the raised keyframe.
            player.Update(TimeSpan.FromSeconds(0.6), true, 1, Matrix.Identity);
            Assert.Equal(0.2, player.CurrentTime.TotalSeconds, 3);
            Assert.Equal(Matrix.Identity, player.GetSkinTransforms()[0]);
        }

        [Fact]
        public void ComposeTransformRebuildsWhatDecomposeTransformPacked()
        {
            // The matrix is compared by where it sends a sample point, within 1e-4, rather than
            // entry by entry. The failure message prints the rebuilt matrix.
            Matrix m = Matrix.CreateScale(2) * Matrix.CreateFromYawPitchRoll(0.4f, 0.3f, 0.2f) * Matrix.CreateTranslation(3, -4, 5);
            Matrix back = BDEAnimationPlayer.ComposeTransform(BDEAnimationPlayer.DecomposeTransform(m));
            Vector3 point = new Vector3(1, 2, 3);
            Assert.True(Vector3.Distance(Vector3.Transform(point, m), Vector3.Transform(point, back)) < 1e-4f, back.ToString());
        }
    }

    /// <summary>
    /// Level objects that need the device and content.
    /// </summary>
    [Collection("Game")]
    public class LevelObjectDeviceTests
    {
        /// <summary>
        /// The xUnit collection supplies the shared GameFixture. The constructor body is empty
        /// because the test only needs the fixture to exist.
        /// </summary>
        public LevelObjectDeviceTests(GameFixture game)
        {
        }

        /// <summary>
        /// A crate with the "Box" model and a ±1 axis-aligned box. Zero acceleration means only
        /// collision response moves it.
        /// </summary>
        private class Crate : BDEActor
        {
            public Crate() : base("Box", BoundingType.AxisAlignedBox)
            {
                SetAABoundingBox(new BoundingBox(-Vector3.One, Vector3.One));
                Acceleration = Vector3.Zero;
            }
        }

        /// <summary>
        /// An actor with the "oldHobo" model. It always asks for "BasicWalk" as the main clip and
        /// layers whichever name Added holds on top of it.
        /// </summary>
        private class Walker : BDEActor
        {
            public string Added = "Action";

            public Walker() : base("oldHobo")
            {
                Acceleration = Vector3.Zero;
            }

            public override void GetAnimationCallBack(ref BDEAnimationBlendingInfo AnimationSettings)
            {
                AnimationSettings.MainAnimation = "BasicWalk";
                AnimationSettings.AddedAnimation = Added;
            }

            /// <summary>
            /// Exposes GetBones so the test can compare the final bones with the player's own
            /// transforms.
            /// </summary>
            public Matrix[] Bones()
            {
                return GetBones();
            }
        }

        [Fact]
        public void AddedClipIsLayeredOnTheMainClipOnlyWhileItPlays()
        {
            BDELevel level = new BDELevel(new BDEPlayer("oldHobo"));
            Walker walker = new Walker();
            level.AddGameObject(walker);
            level.LoadContent();
            try
            {
                // Each update advances 1/40 s.
                GameTime step = new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1 / 40.0));
                level.Update(step, false, false);
                // While "Action" is layered, the final bones must differ from animationPlayer1's
                // skin transforms.
                Assert.NotEqual(walker.animationPlayer1.GetSkinTransforms(), walker.Bones());

                // With no added clip named, the bones must equal the main player's transforms
                // exactly.
                walker.Added = "";
                level.Update(step, false, false);
                Assert.Equal(walker.animationPlayer1.GetSkinTransforms(), walker.Bones());
            }
            finally
            {
                level.UnloadContent();
            }
        }

        [Fact]
        public void MovingActorIsPushedOutOfCorporealStaticPawn()
        {
            BDELevel level = new BDELevel(new BDEPlayer("oldHobo"));
            BDEPawn wall = new BDEPawn("Box", BDELevelObject.BoundingType.AxisAlignedBox);
            wall.SetAABoundingBox(new BoundingBox(new Vector3(-5, 0, -5), new Vector3(5, 10, 5)));
            Crate crate = new Crate();
            // Half a unit inside the wall's +Z face.
            crate.Position = new Vector3(0, 5, 5.5f);
            level.AddGameObject(wall);
            level.AddGameObject(crate);
            level.LoadContent();
            try
            {
                // The crate's ±1 box spans z 4.5 to 6.5, which is 0.5 past the wall face at z = 5.
                // Leaving through +Z takes 0.5. The other faces would need more: 6 along X, and 6
                // or 2 along Y. So one update moves Z to 6 and leaves X and Y alone.
                level.Update(new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1 / 40.0)), false, false);
                Assert.Equal(6, crate.Position.Z, 2);
                Assert.Equal(new Vector2(0, 5), new Vector2(crate.Position.X, crate.Position.Y));
            }
            finally
            {
                // The actor's and octree's workers end without Thread.Abort.
                level.UnloadContent();
            }
        }

        [Fact]
        public void PathIsFoundAcrossTheNavigationMesh()
        {
            BDENavigationMesh mesh = new BDENavigationMesh(null);
            BDELevelVertex a = new BDELevelVertex(Vector3.Zero), b = new BDELevelVertex(new Vector3(10, 0, 0)),
                c = new BDELevelVertex(new Vector3(20, 0, 0)), d = new BDELevelVertex(new Vector3(10, 0, 10)),
                lone = new BDELevelVertex(new Vector3(50, 0, 0));
            mesh.Vertices.AddRange(new[] { a, b, c, d, lone });
            // The straight route costs more than the detour through d.
            mesh.Edges.Add(new BDELevelEdge(a, b, 50));
            mesh.Edges.Add(new BDELevelEdge(b, c, 50));
            mesh.Edges.Add(new BDELevelEdge(a, d, 12));
            mesh.Edges.Add(new BDELevelEdge(d, c, 12));

            // Edge costs drive the choice: the route through d costs 12 + 12 = 24, against 50 + 50
            // = 100 through b.
            Assert.Equal(new[] { a, d, c }, new BDEPath(a, c, mesh).PathToTravel().ToArray());
            // The lone vertex has no edges, so no path exists and PathToTravel returns null.
            Assert.Null(new BDEPath(a, lone, mesh).PathToTravel());
        }
    }
}
