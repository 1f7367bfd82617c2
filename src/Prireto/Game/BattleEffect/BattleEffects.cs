/*
 * Timed battle effects attached to one character. Each subclass counts end_timer down by one per
 * Update and reports IsEnd once it falls below zero. Some subclasses also heal their character at
 * a fixed interval. Draw shows a 20-by-20 icon in the effect's own texture at the position it is
 * given. HiroicDrive also sets a scene music flag while it is active, and on expiry it moves three
 * player characters back to fixed squares.
 */
using Prireto.Game.Character;
using Prireto.Game.Scene;
using OpenTK.Graphics.OpenGL;

namespace Prireto.Game.BattleEffect
{
    /// <summary>
    /// The default effect does nothing on Update, never ends and draws nothing, so each subclass
    /// overrides only what it needs.
    /// </summary>
    public class BattleEffectBase
    {
        public CharacterBase character;
        public BattleEffectBase(CharacterBase character)
        {
            this.character = character;
        }

        public virtual void Update()
        {

        }

        public virtual bool IsEnd() { return false; }

        public virtual void Draw(double x, double y)
        {

        }
    }

    public class OTL : BattleEffectBase
    {
        public OTL(CharacterBase character) : base(character)
        {
            // 60 * 120 = 7200 Updates; IsEnd first returns true after the 7201st, when end_timer
            // reaches -1.
            end_timer = 60 * 120;
        }

        int end_timer;
        public override void Update()
        {
            end_timer -= 1;
        }

        public override bool IsEnd()
        {
            if (end_timer < 0)
            {
                return true;
            }
            return base.IsEnd();
        }
        /// <summary>
        /// x and y come from the caller; every effect icon has the fixed size of 20 by 20.
        /// </summary>
        public override void Draw(double x, double y)
        {
            Prireto.prireto.game_app.textures.battle_effects_otl.Bind();
            GL.Color4(1d, 1d, 1d, 1d);
            Prireto.prireto.draw_manager.DrawRect(x, y, 20, 20, 0);
        }
    }

    public class YDK : BattleEffectBase
    {
        public YDK(CharacterBase character) : base(character)
        {
            end_timer = 60 * 120;
        }

        /// <summary>
        /// timer counts the Updates since the last heal and heals kaifuku_value on the 120th. Over
        /// 7200 Updates that is 60 heals of 3, or 180 HP in all.
        /// </summary>
        int timer = 0;
        int kaifuku_value = 3;
        int effect_timer = 120;

        int end_timer;
        public override void Update()
        {
            timer += 1;
            // The equality test works because timer starts at 0 and rises by exactly one, so it
            // meets effect_timer once per cycle.
            if (effect_timer == timer)
            {
                timer = 0;
                character.EffectHealing(kaifuku_value);
            }
            end_timer -= 1;
        }

        public override bool IsEnd()
        {
            if (end_timer < 0)
            {
                return true;
            }
            return base.IsEnd();
        }
        public override void Draw(double x, double y)
        {
            Prireto.prireto.game_app.textures.battle_effects_ydk.Bind();
            GL.Color4(1d, 1d, 1d, 1d);
            Prireto.prireto.draw_manager.DrawRect(x, y, 20, 20, 0);
        }
    }

    public class HiroicDrive : BattleEffectBase
    {
        BattleScene battle_scene;
        public HiroicDrive(CharacterBase character, BattleScene battle_scene) : base(character)
        {
            this.battle_scene = battle_scene;
            end_timer = 60 * 30;
            // The flag is set on creation and cleared only inside IsEnd, so it stays set until
            // IsEnd is called after expiry.
            battle_scene.bgm_flag.is_hiroic_drive_akane = true;
        }

        int timer = 0;
        /// <summary>
        /// Heals 1 every 90 Updates; over the 1800-Update life that is 20 heals.
        /// </summary>
        int kaifuku_value = 1;
        int effect_timer = 90;

        int end_timer;
        public override void Update()
        {
            timer += 1;
            if (effect_timer == timer)
            {
                timer = 0;
                character.EffectHealing(kaifuku_value);
            }
            end_timer -= 1;
        }

        public override bool IsEnd()
        {
            // IsEnd has side effects. Once expired, every call reassigns the three squares and
            // clears the flag again. The dictionary lookups throw KeyNotFoundException if any of
            // the three names is missing.
            if (end_timer < 0)
            {
                battle_scene.character_manager.player_characters["琴葉茜"].status.square = battle_scene.battle_stage.GetSquare("味方", 1, 2);
                battle_scene.character_manager.player_characters["琴葉葵"].status.square = battle_scene.battle_stage.GetSquare("味方", 1, 0);
                battle_scene.character_manager.player_characters["結月ゆかり"].status.square = battle_scene.battle_stage.GetSquare("味方", 0, 1);

                battle_scene.bgm_flag.is_hiroic_drive_akane = false;
                return true;
            }
            return base.IsEnd();
        }

        public override void Draw(double x, double y)
        {
            Prireto.prireto.game_app.textures.battle_effects_hiroic_drive.Bind();
            GL.Color4(1d, 1d, 1d, 1d);
            Prireto.prireto.draw_manager.DrawRect(x, y, 20, 20, 0);
        }
    }

    /// <summary>
    /// This effect only counts down; it applies no change of its own while it is active.
    /// </summary>
    public class MagicBoost : BattleEffectBase
    {
        public MagicBoost(CharacterBase character) : base(character)
        {
            end_timer = 60 * 120;
        }

        int end_timer;
        public override void Update()
        {
            end_timer -= 1;
        }

        public override bool IsEnd()
        {
            if (end_timer < 0)
            {
                return true;
            }
            return base.IsEnd();
        }
        public override void Draw(double x, double y)
        {
            Prireto.prireto.game_app.textures.battle_effects_magic_boost.Bind();
            GL.Color4(1d, 1d, 1d, 1d);
            Prireto.prireto.draw_manager.DrawRect(x, y, 20, 20, 0);
        }
    }

    /// <summary>
    /// Same timing as YDK, healing 3 HP every 120 Updates for 7200 Updates, but drawn with a
    /// different texture.
    /// </summary>
    public class HP_Keizoku_Kaifuku : BattleEffectBase
    {
        public HP_Keizoku_Kaifuku(CharacterBase character) : base(character)
        {
            end_timer = 60 * 120;
        }

        int timer = 0;
        int kaifuku_value = 3;
        int effect_timer = 120;

        int end_timer;
        public override void Update()
        {
            timer += 1;
            if (effect_timer == timer)
            {
                timer = 0;
                character.EffectHealing(kaifuku_value);
            }
            end_timer -= 1;
        }

        public override bool IsEnd()
        {
            if (end_timer < 0)
            {
                return true;
            }
            return base.IsEnd();
        }
        public override void Draw(double x, double y)
        {
            Prireto.prireto.game_app.textures.battle_effects_desumaachi.Bind();
            GL.Color4(1d, 1d, 1d, 1d);
            Prireto.prireto.draw_manager.DrawRect(x, y, 20, 20, 0);
        }
    }

    public class Kanzen_Damage_Mukou : BattleEffectBase
    {
        public Kanzen_Damage_Mukou(CharacterBase character) : base(character)
        {
            // 60 * 13 = 780 Updates, far shorter than the 7200 used by the other effects.
            end_timer = 60 * 13;
        }

        int end_timer;
        public override void Update()
        {
            end_timer -= 1;
        }

        public override bool IsEnd()
        {
            if (end_timer < 0)
            {
                return true;
            }
            return base.IsEnd();
        }
        public override void Draw(double x, double y)
        {
            Prireto.prireto.game_app.textures.battle_effects_damage_0.Bind();
            GL.Color4(1d, 1d, 1d, 1d);
            Prireto.prireto.draw_manager.DrawRect(x, y, 20, 20, 0);
        }
    }

}
