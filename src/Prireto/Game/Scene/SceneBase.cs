/*
 * Common base type for scenes.
 */
namespace Prireto.Game.Scene
{
    public class SceneBase : UpdateDrawStandardObject
    {
        public SceneBase()
        {

        }
    }
}
