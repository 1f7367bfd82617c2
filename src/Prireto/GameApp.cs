using Prireto.Game.Scene;
using System;
using System.Drawing;

namespace Prireto
{
    /// <summary>
    /// The game itself: its scenes, the font the text is drawn in and the shared textures.
    /// </summary>
    public class GameApp : IDisposable
    {
        public SceneManager scene_manager = new SceneManager();
        public FontFamily font_family = FontFamily.GenericSansSerif;
        public object draw_lock = new object();
        public Textures textures = new Textures();

        bool is_disposed;

        public GameApp()
        {
            scene_manager.NextScene(new StartUpScene());
        }

        public void Update()
        {
            scene_manager.Update();
            // 終了 closes the window, and the game with it, inside the scene's Update.
            if (is_disposed)
            {
                return;
            }
            lock (draw_lock)
            {
                scene_manager.Draw();
            }
        }

        public void Dispose()
        {
            is_disposed = true;
            scene_manager.Dispose();
            textures.Dispose();
        }
    }

    /// <summary>
    /// Textures shared by every enemy, cursor and battle effect, each loaded once.
    /// </summary>
    public class Textures : IDisposable
    {
        public Texture gobrin_lv1_texture = new Texture("data/image/enemy/gobrin_lv1.png");
        public Texture gobrin_lv2_texture = new Texture("data/image/enemy/gobrin_lv2.png");
        public Texture gobrin_lv3_texture = new Texture("data/image/enemy/gobrin_lv3.png");
        public Texture kinoko_lv1_texture = new Texture("data/image/enemy/kinoko_lv1.png");
        public Texture kinoko_lv2_texture = new Texture("data/image/enemy/kinoko_lv2.png");
        public Texture kinoko_lv3_texture = new Texture("data/image/enemy/kinoko_lv3.png");
        public Texture cursor_texture = new Texture("data/image/cursor.png");
        public Texture battle_effects_otl = new Texture("data/image/battle_effects/otl.png");
        public Texture battle_effects_ydk = new Texture("data/image/battle_effects/ydk.png");
        public Texture battle_effects_hiroic_drive = new Texture("data/image/battle_effects/hiroic_drive.png");
        public Texture battle_effects_magic_boost = new Texture("data/image/battle_effects/magic_boost.png");
        public Texture battle_effects_desumaachi = new Texture("data/image/battle_effects/desumaachi.png");
        public Texture battle_effects_damage_0 = new Texture("data/image/battle_effects/damage_0.png");

        public void Dispose()
        {
            foreach (var texture in new[] { gobrin_lv1_texture, gobrin_lv2_texture, gobrin_lv3_texture, kinoko_lv1_texture, kinoko_lv2_texture, kinoko_lv3_texture,
                cursor_texture, battle_effects_otl, battle_effects_ydk, battle_effects_hiroic_drive, battle_effects_magic_boost, battle_effects_desumaachi, battle_effects_damage_0 })
            {
                texture.Dispose();
            }
        }
    }
}
