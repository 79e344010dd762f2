/*
 * Realized sniper rifle: a one-chunk gun that draws a red laser from its muzzle to the first
 * terrain or body chunk along its aim. It turns the holding player's input into aiming, scoped
 * camera zoom, reloading and firing. Each tick, Update advances the laser flicker, moves the
 * camera through RoomCameraMod while scoped, and reads input for hand switching, bomb reloads and
 * shots. It then ray-traces the aim line to set laserHitPos, spriteCorner and MaxZoom, which
 * DrawSprites and the next tick use. AimDir and AimPos turn the stored aim into the muzzle
 * position, and ammo is kept on the AbstractRifle.
 */
using UnityEngine;
using MonoMod;
using MonoMod.Cil;
using System;
using static UnityEngine.GraphicsBuffer;
using ExpeditionEnhanced;
using static UnityEngine.EventSystems.EventTrigger;
using static UnityEngine.RectTransform;
using static UnityEngine.RectTransform.Edge;
using LizardCosmetics;
using static RWCustom.Custom;
using Fisobs.Core;
using RWCustom;
using Fisobs.Items;
using DinoLib;
using SBCameraScroll;

namespace SniperRifle
{
    internal class SniperRifle : Gun
    {
        /// <summary>
        /// laserPower climbs toward 1, and laserAlpha flickers beneath it. lastLaserAlpha keeps
        /// last tick's alpha so DrawSprites can blend between ticks.
        /// </summary>
        float laserPower;
        float laserAlpha;
        float lastLaserAlpha;
        private Vector2 lastAimPos;
        public Vector2 laserHitPos;
        /// <summary>
        /// Body chunk and appendage from the most recent ray hit along the aim line.
        /// </summary>
        BodyChunk hitChunk;
        PhysicalObject.Appendage.Pos hitAppendage;
        public AbstractRifle Abstr { get; }

        /// <summary>
        /// Far end of the laser in room coordinates: the trace's stopping point, shifted half a
        /// unit sideways.
        /// </summary>
        private Vector2 spriteCorner;

        /// <summary>
        /// Two-handed mode is needed both to enter scoped aiming and to fire. Holding up plus
        /// pickup for 30 ticks switches it.
        /// </summary>
        public bool twoHands;
        /// <summary>
        /// Counts consecutive ticks of the up+pickup input used to switch between one and two
        /// hands.
        /// </summary>
        private int switchCounter;

        public SniperRifle(AbstractRifle abstr, Vector2 pos, Vector2 vel) : base(abstr)
        {
            Abstr = abstr;
            bodyChunks = new BodyChunk[1];

            // The single body chunk has radius 10 and mass 0.3, and it carries all of the rifle's
            // physics.
            bodyChunks[0] = new BodyChunk(this, 0, Vector2.zero, 10f, 0.3f);
            bodyChunkConnections = new BodyChunkConnection[0];
            airFriction = 0.999f;
            gravity = 0.9f;
            bounce = 0.4f;
            surfaceFriction = 0.4f;
            collisionLayer = 1;
            waterFriction = 0.98f;
            buoyancy = 0.4f;
            firstChunk.loudness = 4;

            // Read when the body is built. Each realization with infinite ammo on sets 9999 rounds
            // on the abstract rifle.
            if (SniperRifleMain.infiniteAmmo)
            {
                abstr.Ammo = 9999;
            }
        }

        public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            // Sprite 0 is the laser quad and sprite 1 the rifle image.
            sLeaser.sprites = new FSprite[2];

            // The negative scaleX mirrors the image horizontally. The anchor places the grip near
            // the chunk centre.
            sLeaser.sprites[1] = new FSprite("SniperRifle", true)
            {
                anchorY = 0.6f,
                anchorX = 0.75f,
                scaleX = -0.9f,
            };

            sLeaser.sprites[0] = new CustomFSprite("Futile_White");
            // The laser quad uses the HologramBehindTerrain shader.
            sLeaser.sprites[0].shader = room.game.rainWorld.Shaders["HologramBehindTerrain"];

            AddToContainer(sLeaser, rCam, null);
        }

        public static Vector2 camPos;
        /// <summary>
        /// aiming is the prone scoped mode. aimCounter counts ticks of held pickup and serves two
        /// inputs: the aim toggle fires at 30 ticks and the bomb reload at 40.
        /// </summary>
        bool aiming;
        int aimCounter;

        /// <summary>
        /// Positions of the player's two body chunks, captured when aiming toggles. While aiming,
        /// they are written back every tick to hold the player in place.
        /// </summary>
        Vector2 initBodyPos;
        Vector2 initBodyPos2;

        public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        {
            // Blends last and current positions by timeStacker, so drawing stays smooth between
            // physics ticks.
            Vector2 drawPos = Vector2.Lerp(firstChunk.lastPos, firstChunk.pos, timeStacker);

            float laserFade = Mathf.Lerp(lastLaserAlpha, laserAlpha, timeStacker);

            // The laser is hidden whenever its blended fade is zero or below.
            if (laserFade <= 0 || spriteCorner == null)
            {
                sLeaser.sprites[0].isVisible = false;
            }
            else
            {
                sLeaser.sprites[0].isVisible = true;
                sLeaser.sprites[0].alpha = laserFade;

                this.color = Color.red;

                (sLeaser.sprites[0] as CustomFSprite).verticeColors[0] = Custom.RGB2RGBA(this.color, laserFade);
                (sLeaser.sprites[0] as CustomFSprite).verticeColors[1] = Custom.RGB2RGBA(this.color, laserFade);
                (sLeaser.sprites[0] as CustomFSprite).verticeColors[2] = Custom.RGB2RGBA(this.color, Mathf.Pow(laserFade, 2) * 0.75f);
                (sLeaser.sprites[0] as CustomFSprite).verticeColors[3] = Custom.RGB2RGBA(this.color, Mathf.Pow(laserFade, 2) * 0.75f);

                (sLeaser.sprites[0] as CustomFSprite).MoveVertice(0, drawPos + AimDir() * 92f + Custom.PerpendicularVector(AimDir()) * 0.5f - camPos);
                (sLeaser.sprites[0] as CustomFSprite).MoveVertice(1, drawPos + AimDir() * 92f - Custom.PerpendicularVector(AimDir()) * 0.5f - camPos);
                (sLeaser.sprites[0] as CustomFSprite).MoveVertice(2, spriteCorner - Custom.PerpendicularVector(AimDir()) * 0.5f - camPos);
                (sLeaser.sprites[0] as CustomFSprite).MoveVertice(3, spriteCorner + Custom.PerpendicularVector(AimDir()) * 0.5f - camPos);
            }


            sLeaser.sprites[1].x = Mathf.Lerp(firstChunk.lastPos.x, firstChunk.pos.x, timeStacker) - camPos.x;
            sLeaser.sprites[1].y = Mathf.Lerp(firstChunk.lastPos.y, firstChunk.pos.y, timeStacker) - camPos.y;
            // The aim angle minus 90 degrees turns the image along the aim.
            sLeaser.sprites[1].rotation = Custom.AimFromOneVectorToAnother(Vector2.zero, AimDir()) - 90f;

            // Aiming left flips the image vertically, so the mirrored sprite stays upright.
            if (AimDir().x < 0f)
            {
                sLeaser.sprites[1].scaleY = -0.9f;
            }
            else
            {
                sLeaser.sprites[1].scaleY = 0.9f;
            }

            // Sprites are dropped once the rifle is deleted or this camera shows another room.
            if (slatedForDeletetion || room != rCam.room)
            {
                sLeaser.CleanSpritesAndRemove();
            }
        }


        public override void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
        {

        }


        public override void Update(bool eu)
        {
            base.Update(eu);

            this.lastAimPos = AimPos();
            this.lastLaserAlpha = this.laserAlpha;

            // Each tick, laserPower moves toward 1 by 1% of the gap plus 1/120, so it reaches 1
            // from 0 within 120 ticks.
            this.laserPower = Custom.LerpAndTick(this.laserPower, 1f, 0.01f, 0.008333334f);
            // On about a quarter of ticks, laserAlpha changes. With probability laserPower it
            // moves toward laserPower^0.25. Otherwise it is multiplied by two random factors,
            // which gives the flicker.
            if (UnityEngine.Random.value < 0.25f)
            {
                this.laserAlpha = ((UnityEngine.Random.value < this.laserPower) ? Mathf.Lerp(this.laserAlpha, Mathf.Pow(this.laserPower, 0.25f), Mathf.Pow(UnityEngine.Random.value, 0.5f)) : (this.laserAlpha * UnityEngine.Random.value * UnityEngine.Random.value));
            }

            // Player 0 is always used, both for the camera index and for the input slot.
            int playerNumber = 0;

            Player player = null;

            // The rifle controls the camera only outside arena sessions.
            if (room.game.IsArenaSession == false)
            {
                RoomCamera rCam = room.game.cameras[playerNumber];
                if (aiming == true && this.Scope == true)
                {
                    // While scoped, zoom eases toward 4, or toward 6 when focused (jump held).
                    RoomCameraMod.camera_zoom = Mathf.Lerp(RoomCameraMod.camera_zoom, focused == false ? 4f : 6f, RoomCameraMod.smoothing_factor);
                    RoomCameraMod.Apply_Camera_Zoom(rCam);

                    // Both targets are camera positions that centre a point on screen, and zoom
                    // blends between them. At zoom 0 the view centres on the rifle. At zoom equal
                    // to MaxZoom it centres on the laser's hit, since MaxZoom is that hit's
                    // fraction of the way to realCorner.
                    Vector2 tarPos = this.realCorner - rCam.sSize / 2f;
                    Vector2 initPos = this.firstChunk.pos - rCam.sSize / 2f;

                    tarPos = Vector2.Lerp(initPos, tarPos, zoom);

                    // The camera eases at half the zoom smoothing rate.
                    realCamPos = Vector2.Lerp(realCamPos, tarPos, RoomCameraMod.smoothing_factor / 2);
                    rCam.pos = realCamPos;
                }
                else
                {
                    // Once unfocus is set, zoom eases back toward 0.999 and camera zoom and
                    // position are reset every tick. unfocus stays set until camera_zoom equals
                    // 0.999.
                    if (unfocus)
                    {
                        RoomCameraMod.camera_zoom = Mathf.Lerp(RoomCameraMod.camera_zoom, 0.999f, RoomCameraMod.smoothing_factor);
                        if (RoomCameraMod.camera_zoom == 0.999f)
                        {
                            unfocus = false;
                        }
                        RoomCameraMod.Apply_Camera_Zoom(rCam);
                        RoomCameraMod.Reset_Camera_Zoom(rCam);
                        RoomCameraMod.ResetCameraPosition(rCam);
                    }
                }
            }

            // Only a Player in the first grasp slot controls the rifle.
            if (grabbedBy.Count > 0)
            {
                if (grabbedBy[0].grabber is Player)
                {
                    player = grabbedBy[0].grabber as Player;
                    Player.InputPackage input = player.input[playerNumber];

                    // Toggling the scope needs two-handed mode, and the player must be crawling or
                    // already aiming.
                    if ((player.bodyMode == Player.BodyModeIndex.Crawl || aiming == true) && twoHands == true)
                    {
                        if (input.pckp == true)
                        {
                            // Pickup must be held for 30 ticks. The counter keeps rising until
                            // release, so each hold toggles only once.
                            aimCounter++;
                            if (aimCounter == 30)
                            {
                                room.PlaySound(SoundID.Gate_Clamp_In_Position, firstChunk);
                                aiming = !aiming;
                                Scope = true;
                                // On a toggle, the body positions are captured, the camera starts
                                // at the laser hit with zoom at MaxZoom, and the vertical aim
                                // target starts from the current aim.
                                initBodyPos = player.bodyChunks[0].pos;
                                initBodyPos2 = player.bodyChunks[1].pos;

                                realCamPos = laserHitPos;

                                zoom = MaxZoom;

                                realAimDir = aimDir.y;

                                if (aiming == false)
                                {
                                    unfocus = true;
                                }
                            }
                        }
                        else
                        {
                            aimCounter = 0;
                        }
                        if (aiming == true)
                        {
                            // Holding jump focuses: higher zoom, a tenth of the aim speed (0.0005
                            // per tick against 0.005), and a tenth of the wobble.
                            focused = input.jmp;

                            player.bodyMode = Player.BodyModeIndex.Crawl;

                            player.bodyChunks[0].pos = initBodyPos;
                            player.bodyChunks[1].pos = initBodyPos2;

                            realAimDir += input.y * (focused == false ? 0.005f : 0.0005f);

                            // With horizontal aim ±1, the vertical target lies in [-1, 1], so
                            // AimDir's normalization limits the aim to 45 degrees either way. For
                            // example, (1, 1) becomes a 45° upward aim.
                            realAimDir = Mathf.Clamp(realAimDir, -1f, 1f);

                            // Starting from 15, the counter goes below zero on the 16th tick. So a
                            // new wobble of up to ±0.03, or ±0.003 when focused, is rolled every
                            // 16 ticks.
                            wobbleTime--;

                            if (wobbleTime < 0)
                            {
                                wobblePos = UnityEngine.Random.Range(-0.03f, 0.03f) / (focused == false ? 1 : 10);
                                wobbleTime = 15;
                            }


                            // aimDir.y eases toward the target plus wobble, rather than jumping to
                            // it.
                            aimDir.y = LerpCircEaseIn(aimDir.y, realAimDir + wobblePos, 0.25f);

                            // Left/right nudges zoom, signed by facing so pushing forward goes
                            // farther; with no facing yet, pushing right goes farther.
                            this.zoom = Mathf.Clamp(zoom + (input.x * 0.00025f * Mathf.Sign(aimDir.x)), 0, (MaxZoom + 0.0005f));

                            // A shot sets reload to 120, and it drops to 119 the same tick. This
                            // kicks the aim up by 0.01 on each of the next four ticks (119 to
                            // 116), and the easing above then pulls it back.
                            if (reload > 115)
                            {
                                aimDir.y += 0.01f;
                            }
                        }
                        else
                        {
                            focused = false;
                        }
                    }
                    else
                    {
                        // When not in scope mode, holding pickup with no vertical input and no
                        // pending reload starts a bomb reload. aimCounter rises once per grasp
                        // that holds a scavenger bomb.
                        if (input.pckp == true && reload < 1 && input.y == 0)
                        {
                            bool grabbingBomb = false;

                            ScavengerBomb scavengerBomb = null;

                            for (int j = 0; j < player.grasps.Length; j++)
                            {
                                if (player.grasps[j] != null && player.grasps[j].grabbed is ScavengerBomb)
                                {
                                    aimCounter++;

                                    grabbingBomb = true;

                                    scavengerBomb = player.grasps[j].grabbed as ScavengerBomb;
                                }
                            }

                            if (grabbingBomb == false)
                            {
                                aimCounter = 0;
                            }

                            // At 40, 8 rounds are added and the last bomb found in the grasps is
                            // destroyed.
                            if (aimCounter == 40)
                            {
                                Abstr.Ammo += 8;

                                room.PlaySound(SoundID.Gate_Clamp_Lock, firstChunk, false, 1f, 4);

                                (player.graphicsModule as PlayerGraphics).swallowing = 10;

                                Debug.Log(Abstr.Ammo);

                                if (scavengerBomb != null)
                                {
                                    scavengerBomb.Destroy();
                                }
                            }
                        }
                    }


                    // Holding up plus pickup with no horizontal input and no scope switches hands
                    // after 30 ticks. The player blinks while the count runs.
                    if (input.y > 0 && aiming == false && input.x == 0 && input.pckp == true)
                    {
                        switchCounter++;

                        if (switchCounter < 30)
                        {
                            (player.graphicsModule as PlayerGraphics).blink = 5;
                        }

                        if (switchCounter == 30)
                        {
                            room.PlaySound(SoundID.Slugcat_Throw_Creature, firstChunk);
                            (player.graphicsModule as PlayerGraphics).swallowing = 5;
                            twoHands = !twoHands;
                        }
                    }
                    else
                    {
                        switchCounter = 0;
                    }


                    // A shot needs throw, a finished reload, two-handed mode and at least one
                    // round.
                    if (input.thrw == true && reload <= 0 && twoHands == true && Abstr.Ammo > 0)
                    {
                        room.PlaySound(SoundID.Bomb_Explode, firstChunk, false, 1f, 1f);
                        room.AddObject(new Explosion.ExplosionLight(AimPos(), 50f, 1f, 7, Color.white));
                        room.AddObject(new Explosion.ExplosionLight(laserHitPos, 20f, 1f, 3, Color.white));
                        // The noise is heard across a radius of 8000 from the muzzle.
                        room.InGameNoise(new Noise.InGameNoise(this.AimPos(), 8000f, this, 1f));
                        float damage = 300;

                        room.AddObject(new Bullet(this, player.firstChunk, this.room, this.AimPos(), this.AimDir(), 100000, 25f, 50f, damage, Color.white, 20));
                        // 120 ticks pass before the next shot. Cocking sounds play when 30 and 20
                        // ticks remain.
                        reload = 120;
                        Abstr.Ammo--;
                        // A standing shot without the scope pushes both player and rifle back
                        // against the aim. The rifle always gets an extra push of 30 times the
                        // aim.
                        if (player.bodyMode != Player.BodyModeIndex.Crawl && aiming == false)
                        {
                            player.mainBodyChunk.vel -= (aimDir * 40);
                            firstChunk.vel -= (aimDir * 40);
                        }
                        firstChunk.vel -= (aimDir * 30);
                    }

                    // mapPressed re-arms only on release, so holding the map button toggles Scope
                    // once. Turning the scope off sets unfocus to restore the camera.
                    if (input.mp == true)
                    {
                        if (mapPressed == true)
                        {
                            mapPressed = false;
                            Scope = !Scope;
                            if (Scope == false)
                            {
                                unfocus = true;
                            }
                        }
                    }
                    else
                    {
                        mapPressed = true;
                    }

                    if (reload > 0)
                    {
                        reload--;

                        if (reload == 30)
                        {
                            room.PlaySound(SoundID.Gate_Clamp_Lock, firstChunk, false, 1f, 4);
                        }
                        else if (reload == 20)
                        {
                            room.PlaySound(SoundID.Gate_Clamp_Lock, firstChunk, false, 1f, 2);
                        }
                    }
                }
            }
            else
            {
                // A rifle that nobody holds is never left in scope mode.
                aiming = false;
            }

            // unfocus is set when there is no holding player, or when the holding player is itself
            // grabbed.
            if (player != null)
            {
                if (player.grabbedBy.Count > 0)
                {
                    if (player.grabbedBy[0].grabbed != this)
                    {
                        unfocus = true;
                    }
                }
            }
            else
            {
                unfocus = true;
            }

            // realCorner lies 200000 units along the aim from the muzzle, a point no trace should
            // reach first.
            realCorner = this.AimPos() + this.AimDir() * 200000;

            // Terrain clips the aim line first. Then body chunks are traced up to that point, and
            // the nearer of the two hits wins.
            Vector2? collision = SharedPhysics.ExactTerrainRayTracePos(this.room, this.AimPos(), realCorner);

            Vector2 collisionPoint = realCorner;
            if (collision != null)
            {
                collisionPoint = collision.Value;
            }

            SharedPhysics.CollisionResult raycastResult = SharedPhysics.TraceProjectileAgainstBodyChunks(this, this.room, this.AimPos(), ref collisionPoint, 1f, 1, this, true);
            if (raycastResult.hitSomething)
            {
                this.hitChunk = raycastResult.chunk;
                this.hitAppendage = raycastResult.onAppendagePos;
                if (Vector2.Distance(base.firstChunk.pos, raycastResult.collisionPoint) < Vector2.Distance(base.firstChunk.pos, collisionPoint))
                {
                    collisionPoint = raycastResult.collisionPoint;
                }
            }

            laserHitPos = collisionPoint + Custom.PerpendicularVector(this.AimDir()) * 0.5f;
            // MaxZoom is the hit's fraction of the way along x from muzzle to realCorner. For
            // example, muzzle x 100, realCorner x 200100 and hit x 1100 give 0.005.
            MaxZoom = Mathf.InverseLerp(AimPos().x, this.realCorner.x, collisionPoint.x);

            // With auto-focus on and a living creature hit, zoom is set to the fraction of the aim
            // line where the line meets that chunk's circle, so the scope centres on the creature.
            if (raycastResult.hitSomething && raycastResult.obj is Creature && SniperRifleMain.autoFocus)
            {
                if (!(raycastResult.obj as Creature).dead)
                {
                    zoom = Custom.CirclesCollisionTime(AimPos().x, AimPos().y, raycastResult.chunk.pos.x, raycastResult.chunk.pos.y, realCorner.x - AimPos().x, realCorner.y - AimPos().y, 1f, raycastResult.chunk.rad);
                }
            }

            spriteCorner = collisionPoint + Custom.PerpendicularVector(this.AimDir()) * 0.5f;
        }

        /// <summary>
        /// zoom is a fraction of the muzzle-to-realCorner line, used to place the scoped camera.
        /// Input keeps it within 0 to MaxZoom + 0.0005.
        /// </summary>
        private float zoom;
        bool Scope;
        bool mapPressed;

        float MaxZoom;

        /// <summary>
        /// realAimDir is the vertical target that aimDir.y eases toward while aiming. wobblePos and
        /// wobbleTime add timed random sway to it.
        /// </summary>
        public float realAimDir;

        float wobblePos;
        float wobbleTime;
        /// <summary>
        /// Being carried switches terrain collision back on for the chunk.
        /// </summary>
        public override void ChangeMode(Weapon.Mode newMode)
        {
            base.ChangeMode(newMode);
            if (newMode == Weapon.Mode.Carried)
            {
                firstChunk.collideWithTerrain = true;
            }
        }

        /// <summary>
        /// realCamPos is the eased camera position while scoped. realCorner is the far end of the
        /// aim line from the last trace.
        /// </summary>
        private Vector2 realCamPos;
        private Vector2 realCorner;

        bool focused;

        bool unfocus;

        /// <summary>
        /// aimDir is the raw, unnormalized aim: x comes from horizontal input and y from scoped
        /// aiming. It starts at zero, and AimDir's normalized result stays zero until horizontal
        /// input is seen.
        /// </summary>
        private Vector2 aimDir;

        /// <summary>
        /// While a player holds the rifle outside scope mode, any horizontal input resets the aim
        /// to level in that direction and drops the vertical part. In scope mode, only the vertical
        /// aiming changes it.
        /// </summary>
        private Vector2 AimDir()
        {
            if (grabbedBy.Count > 0 & !aiming)
            {
                if (grabbedBy[0].grabber is Player)
                {
                    Player.InputPackage input = (grabbedBy[0].grabber as Player).input[0];

                    if (input.x != 0)
                    {
                        aimDir = new Vector2(input.x, 0);
                    }
                }
            }
            return aimDir.normalized;
        }

        /// <summary>
        /// The muzzle lies 92 units along AimDir from the chunk. Shots, noise and the laser all
        /// start here.
        /// </summary>
        private Vector2 AimPos()
        {
            return firstChunk.pos + AimDir() * 92;
        }

        /// <summary>
        /// reload counts ticks until the next shot can fire.
        /// </summary>
        private int reload;
    }
}
