using Microsoft.Xna.Framework;

namespace GardaVo
{
    public class BDELevelVertex
    {
        /// <summary>
        /// Read live from objectThis when it is set, so the location follows the object as it
        /// moves; otherwise the fixed location given at construction. Path matching compares these
        /// values.
        /// </summary>
        public Vector3 Location
        {
            get 
            {
                return objectThis != null ? objectThis.Position : location;
            }
        }

        public BDELevelObject objectThis;
        public BDELevelObject objectLink;
        private Vector3 location;

        public BDELevelVertex(Vector3 location)
        {
            this.location = location;
        }

        public BDELevelVertex(BDELevelObject objectThis, BDELevelObject objectLink)
        {
            this.objectThis = objectThis;
            this.objectLink = objectLink;
        }
    }
}
