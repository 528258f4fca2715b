/*
 * Wraps the final combine shader. LoadContent loads it through the level's content manager and
 * caches its colorMap, lightMap and halfPixel parameters. Callers set those parameters, then call
 * Apply to activate the first pass of the first technique.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace GardaVo
{
    public class BDEFinalCombineEffect
    {
        private Effect finalCombineEffect;
        public EffectParameter ColorMap;
        public EffectParameter LightMap;
        public EffectParameter HalfPixel;

        public void LoadContent(BDELevel level)
        {
            finalCombineEffect = level.ContentManager.Load<Effect>(@"..\GardaVo2Content\Effects\CombineFinal");
            ColorMap = finalCombineEffect.Parameters["colorMap"];
            LightMap = finalCombineEffect.Parameters["lightMap"];
            HalfPixel = finalCombineEffect.Parameters["halfPixel"];
        }

        public void UnloadContent()
        {
            
        }

        public void Apply()
        {
            finalCombineEffect.Techniques[0].Passes[0].Apply();
        }

    }
}
