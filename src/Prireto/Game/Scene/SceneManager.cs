/*
 * Holds the current scene and forwards `Update`, `Draw` and `Dispose` to it. A scene change
 * requested during `Update` is held until that `Update` returns. A change requested at any other
 * time replaces the current scene at once, without disposing it. A scene must be set through
 * `NextScene` before the first `Update` or `Draw`.
 */
namespace Prireto.Game.Scene
{
    public class SceneManager : UpdateDrawStandardObject
    {
        protected SceneBase target_scene;
        protected SceneBase next_scene;

        protected bool is_update;
        public SceneManager()
        {

        }

        public override void Update()
        {
            is_update = true;
            target_scene.Update();
            is_update = false;

            // The swap happens only after the scene's own `Update` returns, and the old scene is
            // disposed before the pending one takes over.
            if (next_scene != null)
            {
                if(target_scene != null)
                {
                    target_scene.Dispose();
                }
                
                target_scene=next_scene;
                next_scene=null;
            }
        }
        public override void Draw()
        {
            target_scene.Draw();
        }
        public override void Dispose()
        {
            target_scene.Dispose();
        }

        public void NextScene(SceneBase scene)
        {
            if (is_update)
            {
                next_scene = scene;
            }
            else
            {
                target_scene = scene;
            }
        }
        /// <summary>
        /// A pending scene takes priority, so callers see the scene that is about to become active.
        /// </summary>
        public SceneBase GetTargetScene()
        {
            if (next_scene == null)
            {
                return target_scene;
            }
            return next_scene;
        }
    }
}
