/*
 * Describes a tile as a 3x3 grid of 100-unit cells, held as a list of TileItem entries, each with
 * a type string, a local position and a rotation. The base constructor adds nine ground pieces and
 * eight point lights, and subclasses such as Tile1 add houses, buildings and enemies.
 * CreateLevelTile walks that list, turns each entry into a level object moved by the tile's world
 * position, and adds it to the level. Ground, houses, buildings, enemies and street lights are
 * pooled in static lists shared by every tile. An object whose IsAlive is false is reused;
 * otherwise a new one is created and added to the pool. Until ResetLevelItems marks the pools
 * dead, a later build cannot reuse them and creates new objects.
 */
using System;
using System.Collections.Generic;
using GardaVo;
using Microsoft.Xna.Framework;
using AngryHoboPC.GameObjects;
using AngryHoboPC.Enemies;
namespace AngryHoboPC.Levels
{
    public class LevelTile
    {

        public bool OpenTop = false;
        public bool OpenLeft = false;
        public bool OpenRight = false;
        public bool OpenBottom = false;
        public bool ValidCorner = false;
        public bool ValidEdge = false;
        public static Sun Sun;

        #region Locations

        /// <summary>
        /// The nine cell centres of the grid sit 100 units apart on X and Z at Y 0, and negative Z
        /// is "Top". Every TileItem position is relative to this grid and gets the tile's world
        /// position added in CreateLevelTile.
        /// </summary>
        public static Vector3 Center = new Vector3(0, 0, 0);
        public static Vector3 CenterLeft = new Vector3(-100, 0, 0);
        public static Vector3 CenterRight = new Vector3(100, 0, 0);
        public static Vector3 TopCenter = new Vector3(0, 0, -100);
        public static Vector3 TopRight = new Vector3(100, 0, -100);
        public static Vector3 TopLeft = new Vector3(-100, 0, -100);
        public static Vector3 BottomCenter = new Vector3(0, 0, 100);
        public static Vector3 BottomRight = new Vector3(100, 0, 100);
        public static Vector3 BottomLeft = new Vector3(-100, 0, 100);

        #endregion
        #region TEMPDirections

        /// <summary>
        /// Yaw angles in radians in quarter turns: FaceDown 0, FaceRight π/2, FaceUp π, FaceLeft
        /// 3π/2.
        /// </summary>
        public static float FaceRight = (((float)Math.PI) / 2);
        public static float FaceLeft = (((float)Math.PI) * 3 / 2);
        public static float FaceDown = 0;
        public static float FaceUp = (((float)Math.PI));
        #endregion

        #region Enemy Lists
        /// <summary>
        /// The pools are static, so every tile and every level build share them. The numbers are
        /// only starting capacities, and the lists grow when CreateLevelTile or GetLight adds more.
        /// </summary>
        public static List<AIPlayer> enemyList = new List<AIPlayer>(60);
        #endregion
        #region GameObject Lists
        public static List<Ground1> groundList = new List<Ground1>(100);
        public static List<Building1> building1List = new List<Building1>(100);
        public static List<IndustrialBuilding> industrialList = new List<IndustrialBuilding>(100);
        public static List<House> houseList = new List<House>(100);
        public static List<StreetLightLight> lightList = new List<StreetLightLight>(100);
        /// <summary>
        /// Added to the name of each Building1 that gets placed, so every placement gets a new
        /// suffix. ResetLevelItems does not reset it.
        /// </summary>
        private static int buildingCount = 0;
        #endregion

        public  LevelTile()
        {
            #region TileItems

            #region Ground

            // Each ground piece gets Y = -2 + 1/n, where n is drawn from 50 to 99 because
            // Random.Next excludes its upper bound. So the height lies between -1.99 and about
            // -1.9899. For example, n = 80 gives -1.9875, which makes the nine pieces differ
            // slightly in height.
            int GroundHeight = 50;
            int GroundVary = 100;
            Vector3 GroundPosDif = new Vector3(0, -2, 0);
            Random Rand = new Random();
            Items.Add(new TileItem("groundLowRes", Center + GroundPosDif + new Vector3(0, 1f / Rand.Next(GroundHeight, GroundVary), 0), 0));
            Items.Add(new TileItem("groundLowRes", CenterLeft + GroundPosDif + new Vector3(0, 1f / Rand.Next(GroundHeight, GroundVary), 0), 0));
            Items.Add(new TileItem("groundLowRes", CenterRight + GroundPosDif + new Vector3(0, 1f / Rand.Next(GroundHeight, GroundVary), 0), 0));

            Items.Add(new TileItem("groundLowRes", TopCenter + GroundPosDif + new Vector3(0, 1f / Rand.Next(GroundHeight, GroundVary), 0), 0));
            Items.Add(new TileItem("groundLowRes", TopRight + GroundPosDif + new Vector3(0, 1f / Rand.Next(GroundHeight, GroundVary), 0), 0));
            Items.Add(new TileItem("groundLowRes", TopLeft + GroundPosDif + new Vector3(0, 1f / Rand.Next(GroundHeight, GroundVary), 0), 0));

            Items.Add(new TileItem("groundLowRes", BottomCenter + GroundPosDif + new Vector3(0, 1f / Rand.Next(GroundHeight, GroundVary), 0), 0));
            Items.Add(new TileItem("groundLowRes", BottomRight + GroundPosDif + new Vector3(0, 1f / Rand.Next(GroundHeight, GroundVary), 0), 0));
            Items.Add(new TileItem("groundLowRes", BottomLeft + GroundPosDif + new Vector3(0, 1f / Rand.Next(GroundHeight, GroundVary), 0), 0));

            #endregion

            #region Pointlights

            // Eight lights at height 16: an inner ring at (±50, ±50) and, after the offset is
            // tripled, an outer ring at (±150, ±150), beyond the outer cell centres at ±100.
            int offset = 50;

            Items.Add(new TileItem("PointLight", new Vector3(offset, 16, offset), 0));
            Items.Add(new TileItem("PointLight", new Vector3(-offset, 16, offset), 0));
            Items.Add(new TileItem("PointLight", new Vector3(-offset, 16, -offset), 0));
            Items.Add(new TileItem("PointLight", new Vector3(offset, 16, -offset), 0));

            offset *= 3;

            Items.Add(new TileItem("PointLight", new Vector3(offset, 16, offset), 0));
            Items.Add(new TileItem("PointLight", new Vector3(-offset, 16, offset), 0));
            Items.Add(new TileItem("PointLight", new Vector3(-offset, 16, -offset), 0));
            Items.Add(new TileItem("PointLight", new Vector3(offset, 16, -offset), 0));

            #endregion

            #endregion

        }
        /// <summary>
        /// One entry in a tile's layout. CreateLevelTile uses ObjectType to pick its switch case
        /// and adds Position to the tile's world position. Only houses use Rotation, as their
        /// InitialYaw.
        /// </summary>
        public class TileItem
        {
            public string ObjectType;
            public Vector3 Position;
            public float Rotation;

            public TileItem(string ObjectType, Vector3 Position, float Rotation)
            {
                this.ObjectType = ObjectType;
                this.Position = Position;
                this.Rotation = Rotation;
            }
        }
        /// <summary>
        /// The LevelTile constructor body runs before a subclass constructor body, so ground pieces
        /// and lights always come first in this list, followed by the subclass's items.
        /// </summary>
        public List<TileItem> Items = new List<TileItem>();

        /// <summary>
        /// Builds the tile into the level. The position argument moves every item, and enemyMaxLife
        /// sets both the maximum and the current life of each enemy. Pooled types are taken from
        /// the static pools before new ones are made, so calling this for several tiles in a row
        /// draws each one from the same pools.
        /// </summary>
        public void CreateLevelTile(BDELevel level, Vector3 position, int enemyMaxLife)
        {
            foreach (TileItem Item in Items)
            {
                // Reset for each item. It stays null for point lights and unknown types, so the
                // AddGameObject call at the end skips them.
                BDELevelObject Result = null;
                switch (Item.ObjectType)
                {
                    #region Building1
                    case "Building1":

                        // Takes the first dead building in the pool and marks it alive. The break
                        // stops the search there, so only one object is claimed.
                        foreach (Building1 building1 in building1List)
                        {
                            if (!building1.IsAlive)
                            {
                                Result = building1;
                                building1.IsAlive = true;
                                break;
                            }
                        }
                        // No dead building was found, so a new one is created and the pool grows
                        // by one.
                        if (Result == null)
                        {
                            Building1 building1 = new Building1();
                            Result = building1;
                            building1List.Add(building1);
                            building1.IsAlive = true;
                        }

                        // The counter is appended to whatever Name the object already has, so a
                        // reused building also keeps the suffixes from earlier placements.
                        Result.Name = Result.Name + (buildingCount++).ToString();
                        Result.Position = Item.Position + position;
                        break;
                    #endregion



                    #region Enemy

                    case "Enemy1":

                        foreach (AIPlayer enemy in enemyList)
                        {
                            if (!enemy.IsAlive)
                            {
                                Result = enemy;
                                enemy.IsAlive = true;
                                break;
                            }
                        }

                        if (Result == null)
                        {
                            AIPlayer EnemyTemp = new AIPlayer();
                            Result = EnemyTemp;
                            enemyList.Add(EnemyTemp);
                            EnemyTemp.IsAlive = true;
                        }

                        ((AIPlayer)Result).MaxLife = enemyMaxLife;
                        ((AIPlayer)Result).SetLife(enemyMaxLife);
                        // SetLife sets the life to the full enemyMaxLife, so a reused enemy does
                        // not keep the life it had in an earlier level.
                        Result.IsAlive = true;
                        Result.Position = Item.Position + position;
                        // The level must be a HoboLevel; otherwise hoboLevel is null and the
                        // counter update throws. Each placed enemy raises the count and refreshes
                        // the "x N" display string.
                        HoboLevel hoboLevel = level as HoboLevel;
                        hoboLevel.EnemyCount++;
                        hoboLevel.EnemyCountString = "x " + hoboLevel.EnemyCount.ToString();
                        break;
                    #endregion

                    #region Ground

                    // Ground pieces use the same pool pattern. The base constructor adds nine of
                    // them per tile, so a fresh pool grows by nine for each tile built.
                    case "groundLowRes":
                        foreach (Ground1 ground in groundList)
                        {
                            if (!ground.IsAlive)
                            {
                                Result = ground;
                                ground.IsAlive = true;
                                break;
                            }
                        }
                        if (Result == null)
                        {
                            Ground1 ground = new Ground1();
                            Result = ground;
                            groundList.Add(ground);
                            ground.IsAlive = true;
                        }

                        Result.IsAlive = true;
                        Result.Position = Item.Position + position;

                        break;


                    #endregion

                    #region Bench
                    // Benches are created new every time and are not pooled, so ResetLevelItems
                    // does not reach them.
                    case "Bench":
                        Result = new Bench();
                        Result.Position = Item.Position + position;
                        break;
                    #endregion
                    #region StreetLight
                    case "StreetLight1":
                        // The street light's own light is registered with the level through
                        // AddLight, and the street light itself is added as a game object at the
                        // end of the loop. It is not pooled either.
                        Result = new StreetLight1(level);
                        level.AddLight(((StreetLight1)Result).Light);
                        ((StreetLight1)Result).Position = Item.Position + position;
                        break;
                    #endregion
                    #region House1
                    case "House":
                        foreach (House house in houseList)
                        {
                            if (!house.IsAlive)
                            {
                                Result = house;
                                house.IsAlive = true;
                                break;
                            }
                        }
                        if (Result == null)
                        {
                            House house = new House();
                            Result = house;
                            houseList.Add(house);
                            house.IsAlive = true;
                        }

                        Result.Position = Item.Position + position;
                        // Houses are the only type that applies the item's rotation.
                        Result.InitialYaw = Item.Rotation;
                        break;
                    #endregion
                    #region Pointlight
                    // Point lights go to the level only as lights and are created new each time.
                    // Result stays null, so they are not also added as game objects.
                    case "PointLight":
                        PointLight light = new PointLight();
                        light.LightPosition = Item.Position + position;
                        level.AddLight(light);
                        break;
                    #endregion
                    #region IndustrialBuilding
                    // String cases are case-sensitive, so items must use this exact lower-case
                    // name to reach this case.
                    case "industrialbuilding":
                        foreach (IndustrialBuilding indBuild in industrialList)
                        {
                            if (!indBuild.IsAlive)
                            {
                                Result = indBuild;
                                indBuild.IsAlive = true;
                                break;
                            }
                        }
                        if (Result == null)
                        {
                            IndustrialBuilding indBuild = new IndustrialBuilding();
                            Result = indBuild;
                            industrialList.Add(indBuild);
                            indBuild.IsAlive = true;
                        }

                        Result.Position = Item.Position + position;

                        break;
                    #endregion
                    #region default,do nothing
                    // An unrecognised type string is ignored, and Result stays null.
                    default:
                        break;
                    #endregion
                }
                // New and reused objects are both added here, so a reused object is added to the
                // level again on each build.
                if (Result != null)
                    level.AddGameObject(Result);

            }
        }
        /// <summary>
        /// Street lights use the same pool pattern as CreateLevelTile. The result is never null and
        /// is always marked alive when it is returned.
        /// </summary>
        public static StreetLightLight GetLight()
        {
            StreetLightLight temp = null;
            foreach (StreetLightLight light in lightList)
            {
                if (!light.IsAlive)
                {
                    temp = light;
                    light.IsAlive = true;
                    break;
                }
            }
            if (temp == null)
            {
                StreetLightLight light = new StreetLightLight();
                temp = light;
                lightList.Add(light);
                light.IsAlive = true;
            }
            return temp;
        }

        /// <summary>
        /// Marks every object in all six pools as dead, but leaves them in the lists so the next
        /// build reuses them. It does not remove them from any level, and benches, street lights
        /// and point lights made in CreateLevelTile are not pooled, so it does not touch them.
        /// </summary>
        public static void ResetLevelItems()
        {
            foreach (AIPlayer enemy in enemyList) { enemy.IsAlive = false; }
            foreach (Ground1 ground in groundList) { ground.IsAlive = false; }
            foreach (House house in houseList) { house.IsAlive = false; }
            foreach (IndustrialBuilding indM in industrialList) { indM.IsAlive = false; }
            foreach (Building1 b1 in building1List) { b1.IsAlive = false; }
            foreach (StreetLightLight light in lightList) { light.IsAlive = false; }
        }

    }
    /// <summary>
    /// A tile that is closed on the left and open on the other three sides, marked as a valid edge.
    /// It puts three houses facing right in the left column, two industrial buildings in the right
    /// column and nine enemies in the middle.
    /// </summary>
    public class Tile1 : LevelTile
    {
        public Tile1()
        {
            OpenLeft = false;
            OpenTop= true;
            OpenBottom = true;
            OpenRight = true;
            ValidEdge = true;

            // Each call to the base TileItem constructor appends after the ground pieces and
            // lights already added by LevelTile.
            Items.Add(new TileItem("House", BottomLeft, FaceRight));
            Items.Add(new TileItem("industrialbuilding", BottomRight, FaceUp));

            Items.Add(new TileItem("House", TopLeft, FaceRight));
            Items.Add(new TileItem("industrialbuilding", TopRight, FaceDown));

            Items.Add(new TileItem("House", CenterLeft, FaceRight));

            // Three rows of three enemies at x -30, 0 and 30 and y 10, with z -100, 0 and 100
            // matching the top, centre and bottom cells. Each CreateLevelTile call for this tile
            // therefore adds 9 to the level's enemy count.
            Items.Add(new TileItem("Enemy1", new Vector3(-30, 10, 0), 0));
            Items.Add(new TileItem("Enemy1", new Vector3(0, 10, 0), 0));
            Items.Add(new TileItem("Enemy1", new Vector3(30, 10, 0), 0));

            Items.Add(new TileItem("Enemy1", new Vector3(-30, 10, 100), 0));
            Items.Add(new TileItem("Enemy1", new Vector3(0, 10, 100), 0));
            Items.Add(new TileItem("Enemy1", new Vector3(30, 10, 100), 0));

            Items.Add(new TileItem("Enemy1", new Vector3(-30, 10, -100), 0));
            Items.Add(new TileItem("Enemy1", new Vector3(0, 10, -100), 0));
            Items.Add(new TileItem("Enemy1", new Vector3(30, 10, -100), 0));




        }

    }
}
