// Stand-in for DinoLib, a separate library of gun items that the plug-in builds on: the abstract gun
// that saves its ammo, the gun item, the bullet it fires and the loading of a mod's sprite.
using System.IO;
using Fisobs.Properties;
using UnityEngine;

namespace DinoLib
{
    public class AbstractGun : AbstractPhysicalObject
    {
        public int Ammo;
        public AbstractGun(World world, AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID)
            : base(world, type, realizedObject, pos, ID) { }
        public override string ToString() => base.ToString() + "<oA>" + Ammo;
    }

    public class Gun : Weapon
    {
        public Color color;
        public Gun(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject) { }
    }

    public class GunProperties : ItemProperties { }

    public class Bullet : UpdatableAndDeletable
    {
        readonly Gun gun;
        readonly BodyChunk shooterChunk;
        Vector2 pos;
        readonly Vector2 dir;
        readonly float speed, knockback, stun, damage;
        int life;

        public Bullet(Gun gun, BodyChunk shooterChunk, Room room, Vector2 pos, Vector2 dir, float speed, float knockback, float stun, float damage, Color color, int life)
        {
            this.gun = gun; this.shooterChunk = shooterChunk; this.room = room; this.pos = pos; this.dir = dir;
            this.speed = speed; this.knockback = knockback; this.stun = stun; this.damage = damage; this.life = life;
        }

        public override void Update(bool eu)
        {
            Vector2 next = pos + dir * speed;
            Vector2? wall = SharedPhysics.ExactTerrainRayTracePos(room, pos, next);
            if (wall != null) next = wall.Value;
            var hit = SharedPhysics.TraceProjectileAgainstBodyChunks(this, room, pos, ref next, 1f, 1, shooterChunk.owner, false);
            pos = next;
            if (hit.hitSomething && hit.obj != gun)
            {
                if (hit.obj is Creature creature) creature.Violence(shooterChunk, dir * knockback, hit.chunk, damage, stun);
                Destroy();
            }
            else if (wall != null || --life <= 0) Destroy();
        }
    }

    public static class DCustom
    {
        public static void LoadCustomAsset(string name, string modName, bool log)
        {
            foreach (var mod in ModManager.ActiveMods)
            {
                if (mod.name != modName) continue;
                Futile.atlasManager.LoadImage(name, Path.Combine(mod.path, "sprites", name + ".png"));
                if (log) Debug.Log("Loaded " + name + " from " + mod.name);
            }
        }
    }
}
