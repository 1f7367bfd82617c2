/*
 * Holds a battle character's status and its list of active battle effects, and turns that state
 * into on-screen UI. Update advances the display timers, then removes duplicate effects of the
 * same tracked type, then updates each effect and drops the finished ones. EffectDamage and
 * EffectHealing change HP and start display timers. They also clear the cached HP, damage and
 * healing strings, so the Draw* methods rebuild them from the new values on their next call. Both
 * the damage math and the drawing change depending on whether status.group is "敵" and on which
 * effect types are present.
 */
namespace Prireto.Game.Character
{
	using global::System;
	using global::System.Collections.Generic;
	
	using global::Prireto.Game.BattleEffect;
	using global::Prireto.Game.BattleStage;
	using global::Prireto.Game.Scene;
	using global::OpenTK.Graphics.OpenGL;
	using global::System.Drawing;
	
	public class CharacterBase
	{
		//ダメージ表示用
		private readonly int DAMAGE_TIMER_MAX = 30;

		public CharacterBase.Status status = new CharacterBase.Status();
		public TimeSequenceAction sequence_lock;
		/// <summary>
		/// Effects are drawn as a row of icons and queried by type; Update keeps at most one
		/// instance of each deduplicated type.
		/// </summary>
		public List<BattleEffectBase> battle_effects = new List<BattleEffectBase>();
		protected Texture texture;

		//ウエイトゲージ(表示用)
		public PriretoUI.Gage wait_gage = new PriretoUI.Gage();

		//HPゲージ(表示用)
		protected PriretoUI.Gage hp_gage = new PriretoUI.Gage();

		//文字表示用変数群
		protected DrawString draw_string_hp;
		/// <summary>
		/// Created lazily in DrawDamage and set back to null on each hit, so the number shown is
		/// always the latest sub_mode_damage_value.
		/// </summary>
		protected DrawString draw_string_damage;
		protected DrawString draw_string_healing;

		//行動の為の一歩前移動をした判定
		public bool is_action_front_step = false;

		//バトルシーン
		protected BattleScene battle_scene = null;

		public CharacterBase(BattleScene battle_scene)
		{
			this.battle_scene = battle_scene;
		}

		/// <summary>
		/// True only when both effects are instances of T.
		/// </summary>
		private bool CheckBattleEffectsClass<T>(BattleEffectBase b1, BattleEffectBase b2)
		{
			if (b1 is T && b2 is T)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public virtual void Update()
		{
			//ダメージ表示用のデクリメント
			if(status.sub_mode_damage_timer >= 0)
			{
				// Stops at -1, which DrawDamage, DrawHealing and GetOffsetByEffect treat as "not
				// showing". A timer set to 30 is therefore visible for 31 Update calls (30 down to
				// 0).
				status.sub_mode_damage_timer--;
			}

			//回復量表示用のデクリメント
			if (status.sub_mode_healing_timer >= 0)
			{
				status.sub_mode_healing_timer--;
			}

			//攻撃待機タイマーのデクリメント
			if(status.sub_mode_atack_timer > 0)
			{
				// Unlike the display timers, this one stops at 0.
				status.sub_mode_atack_timer--;
			}

			//エフェクトの重複があるなら片方を削除判定
			BattleEffectBase del_target = null;
			// Each pass removes one duplicate and then restarts the scan. The breaks leave both
			// foreach loops right after Remove, before either enumerator moves on over the changed
			// list. For example, two MagicBoost effects and one OTL take two passes: the first
			// removes the earlier MagicBoost, the second finds nothing.
			do
			{
				del_target = null;
				foreach (BattleEffectBase e in battle_effects)
				{
					foreach (BattleEffectBase a in battle_effects)
					{
						if (e == a)
						{
							continue;
						}
						Action action = () =>
						{
							// Removes e, the earlier of the pair in list order, so the later-added
							// instance is the one that remains.
							del_target = e;
							battle_effects.Remove(del_target);
						};

						if (CheckBattleEffectsClass<HP_Keizoku_Kaifuku>(e, a))
						{
							action();
							break;
						}
						if (CheckBattleEffectsClass<HiroicDrive>(e, a))
						{
							action();
							break;
						}
						if (CheckBattleEffectsClass<Kanzen_Damage_Mukou>(e, a))
						{
							action();
							break;
						}
						if (CheckBattleEffectsClass<MagicBoost>(e, a))
						{
							action();
							break;
						}
						if (CheckBattleEffectsClass<OTL>(e, a))
						{
							action();
							break;
						}
						if (CheckBattleEffectsClass<YDK>(e, a))
						{
							action();
							break;
						}
					}

					if(del_target != null)
					{
						break;
					}
				}
			} while (del_target != null);

			{
				// Finished effects are collected first and removed after the loop, because
				// removing them inside the foreach would change the list while it is being
				// enumerated.
				List<BattleEffectBase> del_battle_effects = new List<BattleEffectBase>();
				//戦闘効果更新
				foreach (BattleEffectBase e in battle_effects)
				{
					e.Update();
					if (e.IsEnd())
					{
						del_battle_effects.Add(e);
					}
				}

				//終了した戦闘効果の削除
				foreach (BattleEffectBase e in del_battle_effects)
				{
					battle_effects.Remove(e);
				}

				if (status.dead_wait_timer > 0)
				{
					status.dead_wait_timer--;
				}
			}
		}

		public virtual void Draw() { }

		/// <summary>
		/// The wait gauge is hidden while main_mode is "行動中". Otherwise it is drawn 90 px to the
		/// left of x for enemies and 90 px to the right for allies.
		/// </summary>
		public virtual void DrawUI()
		{
			int x = status.square.rect.X;
			int y = status.square.rect.Y + 50;

			//敵か味方かによって表示位置を調整
			if (status.group == "敵")
			{
				switch(status.main_mode)
				{
					case "行動中":
						break;
					default:
						wait_gage.Draw(x - 90, y - 120);
						break;
				}
			}
			else
			{
				switch (status.main_mode)
				{
					case "行動中":
						break;
					default:
						wait_gage.Draw(x + 90, y - 120);
						break;
				}
			}

			DrawBattleEffects(x, y);

			DrawHP(x, y);

			DrawDamage(x, y);

			DrawHealing(x, y);
		}

		public virtual void Action(string command) { }

		/// <summary>
		/// Gauge values are scaled by 5. For example, max 20 and min 4 give gauge max 100, value 20
		/// and down_scale 5. A mode not listed in the switch keeps the previous gauge color.
		/// </summary>
		public virtual void SetMode(string main_mode, int max, int min)
		{
			int scale = 5;

			//モード設定
			status.main_mode = main_mode;
			wait_gage.max = max * scale;
			wait_gage.value = min * scale;
			wait_gage.down_scale = scale;

			//モードに応じた設定
			switch (main_mode)
			{
				case "待機":
					wait_gage.color_r = 0.9;
					wait_gage.color_g = 1.0;
					wait_gage.color_b = 0.5;
					break;
				case "入力待ち":
					wait_gage.color_r = 0.9;
					wait_gage.color_g = 1.0;
					wait_gage.color_b = 0.5;
					break;

				case "行動前待機":
					wait_gage.color_r = 1.0;
					wait_gage.color_g = 0.2;
					wait_gage.color_b = 0.2;
					break;

				case "行動後待機":
					wait_gage.color_r = 0.6;
					wait_gage.color_g = 0.1;
					wait_gage.color_b = 0.1;
					break;
			}
		}

		//HP描画
		public virtual void DrawHP(int x, int y)
		{
			// Built only once and reused until EffectDamage or EffectHealing clears it, which
			// avoids rebuilding the text every frame. Enemy text is right-aligned so that it ends
			// near x+80, while ally text is drawn from x-80.
			if(draw_string_hp == null)
			{
				draw_string_hp = new DrawString(string.Format("{0}/{1}", status.hp, status.hp_max),
					Prireto.prireto.game_app.font_family, System.Drawing.FontStyle.Bold, 16,
					new SolidBrush(Color.FromArgb(255, 255, 255, 255)),
					new Pen(Color.FromArgb(255, 0, 0, 255), 3));
				if(status.group == "敵")
				{
					draw_string_hp.SetPosType(DrawString.HorizontalPosType.Right);
				}
			}

			//敵か味方かによって表示位置を調整
			if(status.group == "敵")
			{
				draw_string_hp.Draw(x + 100 - 20, y - 100);
			}
			else
			{
				draw_string_hp.Draw(x - 100 + 20, y - 100);
			}
		}

		//ダメージ描画
		public virtual void DrawDamage(int x, int y)
		{
			if (status.sub_mode_damage_timer >= 0)
			{
				if(draw_string_damage == null)
				{
					draw_string_damage = new DrawString(string.Format("{0}", status.sub_mode_damage_value),
					Prireto.prireto.game_app.font_family, System.Drawing.FontStyle.Bold, 25,
					new SolidBrush(Color.FromArgb(255, 255, 0, 0)),
					new Pen(Color.FromArgb(255, 255, 255, 255), 5));
				}
				draw_string_damage.Draw(x - 90, y + 100);
			}
		}

		//回復量描画
		public virtual void DrawHealing(int x, int y)
		{
			if (status.sub_mode_healing_timer >= 0)
			{
				if (draw_string_healing == null)
				{
					draw_string_healing = new DrawString(string.Format("{0}", status.sub_mode_healing_value),
					Prireto.prireto.game_app.font_family, System.Drawing.FontStyle.Bold, 25,
					new SolidBrush(Color.FromArgb(255, 80, 255, 80)),
					new Pen(Color.FromArgb(255, 255, 255, 255), 3));
				}
				draw_string_healing.Draw(x - 90, y + 100);
			}
		}

		//ダメージによるパラメータ操作
		public virtual void EffectDamage(int value)
		{
			//OTL効果による処理
			if (CheckBattleEffects((x) => { if (x is OTL) { return true; } else { return false; } })){
				// The effect adjustments apply in order. Value 10 with OTL and HiroicDrive becomes
				// 13, then (int)(13*0.2) = 2.
				value += 3;
			}

			//YDK効果による処理
			if (CheckBattleEffects((x) => { if (x is YDK) { return true; } else { return false; } }))
			{
				// Damage of 0 or 1 becomes 0, so the subtraction below never raises HP.
				value -= 2;
				if (value < 0)
				{
					value = 0;
				}
			}

			//全体無効状態で被ダメージする場合
			if (CheckBattleEffects((x) => { if (x is Kanzen_Damage_Mukou) { return true; } else { return false; } }))
			{
				// Overrides every earlier adjustment, so the hit deals 0 and a 0 is still
				// displayed.
				value = 0;
			}

			//ヒロックドライブによる処理
			if (CheckBattleEffects((x) => { if (x is HiroicDrive) { return true; } else { return false; } }))
			{
				value = (int)(value * 0.2);
			}

			//HP減算
			status.hp -= value;
			if(status.hp < 0)
			{
				status.hp = 0;
			}

			//表示のリセット
			draw_string_hp = null;
			// The damage shown is the final value after the effect adjustments, not the incoming
			// value.
			status.sub_mode_damage_timer = DAMAGE_TIMER_MAX;
			status.sub_mode_damage_value = value;
			draw_string_damage = null;
		}

		//回復によるパラメータ操作
		public virtual void EffectHealing(int value)
		{
			//HP加算
			status.hp += value;
			// HP is capped at hp_max, but the displayed healing value is the requested amount, not
			// the amount actually restored.
			if (status.hp > status.hp_max)
			{
				status.hp = status.hp_max;
			}

			//表示のリセット
			draw_string_hp = null;
			status.sub_mode_healing_timer = DAMAGE_TIMER_MAX;
			status.sub_mode_healing_value = value;
			draw_string_healing = null;
		}

		//ダメージによるオフセット取得
		public void GetOffsetByEffect(out double x, out double y)
		{
			// y is never changed and is always 0.
			x = 0;
			y = 0;

			//ダメージ描画中のみの場合
			if (status.sub_mode_damage_timer >= 0)
			{
				//タイマーが基準放つほどオフセット幅を小さくする
				x = (Prireto.prireto.random.NextDouble() * 30 - 15) * ((double)status.sub_mode_damage_timer / DAMAGE_TIMER_MAX);
			}

			//行動の為の一歩前移動中のみの場合
			if (is_action_front_step)
			{
				// Enemies step forward by moving right (+30) and allies by moving left (-30).
				if(status.group == "敵")
				{
					x += 30.0;
				}
				else
				{
					x -= 30.0;
				}
			}
		}

		//バトルエフェクト描画
		public void DrawBattleEffects(double x, double y)
		{
			// Icons start 30 px right of x and are spaced 23 px apart, but each is 24 px wide, so
			// neighbours overlap by 1 px.
			int ox = 30;

			//バトルエフェクト描画
			foreach (BattleEffectBase effect in battle_effects)
			{
				//テクスチャバインド
				GL.BindTexture(TextureTarget.Texture2D, 0);
				//カラー設定
				GL.Color4(1.0, 1.0, 1.0, 1.0);

				Prireto.prireto.draw_manager.DrawRect(x + ox, y - 116 + 30, 24, 24, 0.0);

				effect.Draw(x + ox, y - 116 + 30);

				ox += 23;
			}
		}

		//バトルエフェクトの検査
		public bool CheckBattleEffects(Func<BattleEffectBase, bool> func)
		{
			foreach (BattleEffectBase effect in battle_effects)
			{
				if (func(effect))
				{
					return true;
				}
			}
			return false;
		}

		//バトルエフェクトを適応したダメージ減算、加算の取得
		protected virtual int GetDamageAtachBattleEffect(int damage, bool is_magick = false)
		{
			// The flat adjustments are applied first, then the clamp to 0, then the summed rate.
			// For example, damage 10 with MagicBoost gives rate 2.3 and a result of 23. With OTL
			// and YDK together they cancel out: 10 × 1.0 = 10. Physical damage under HiroicDrive
			// gives rate 9, so 10 becomes 90.
			double rate = 1.0;

			//OTL効果による処理
			if (CheckBattleEffects((x) => { if (x is OTL) { return true; } else { return false; } }))
			{
				damage -= 2;
				rate -= 0.5;
			}

			//YDK効果による処理
			if (CheckBattleEffects((x) => { if (x is YDK) { return true; } else { return false; } }))
			{
				damage += 2;
				rate += 0.5;
			}

			//魔法ブースト発動中の場合の処理
			if (CheckBattleEffects((x) => { if (x is MagicBoost) { return true; } else { return false; } }))
			{
				rate += 1.3;
			}

			//ヒロックドライブ発動中の場合の処理
			if (CheckBattleEffects((x) => { if (x is HiroicDrive) { return true; } else { return false; } }))
			{
				if (is_magick)
				{
					rate += 2.5;
				}
				else
				{
					rate += 8;
				}
			}

			// The clamp runs before the rate is applied. For example, damage 1 with OTL becomes
			// -1, is clamped to 0, and stays 0 whatever the rate.
			if (damage < 0)
			{
				damage = 0;
			}

			return (int)(damage * rate);
		}

		/// <summary>
		/// Plain data container shared with the owning character. Timers at -1 mean inactive, and
		/// hp starts at 100 with hp_max also 100.
		/// </summary>
		public class Status
		{
			public int hp = 100;
			public int hp_max = 100;
			public int tp;
			public int tp_max;
			public int wait;
			public int wait_max;
			public string main_mode = "";
			public string main_command = "";
			public string group = "";
			public int sub_mode_damage_timer = -1;
			public int sub_mode_damage_value = 0;
			public int sub_mode_healing_timer = -1;
			public int sub_mode_healing_value = 0;
			public int sub_mode_atack_timer = -1;
			public int dead_wait_timer = -1;
			public Square square;
			public int score;
		}
	}
}
