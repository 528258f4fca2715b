using Microsoft.Xna.Framework;

namespace GardaVo
{
    public class BDELevelVertex
    {
        /// <summary>
        /// Read live from objectThis, so the location follows the object as it moves. Path matching
        /// compares these values.
        /// </summary>
        public Vector3 Location
        {
            get 
            {
                return (objectThis.Position);
            }
        }

        public BDELevelObject objectThis;
        public BDELevelObject objectLink;

        public BDELevelVertex(BDELevelObject objectThis, BDELevelObject objectLink)
        {
            this.objectThis = objectThis;
            this.objectLink = objectLink;
        }
    }
}
