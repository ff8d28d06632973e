// The start: the prefabs the scripts instantiate (tanks, wreck, shells, rockets, bomb, explosions,
// the tooltip view), built as assets and registered under the Resources paths the scripts load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core.PowerUps;
using Core.Tank;
using GameNotification.Concrete;
using UnityEngine;
using static Host;

public static class Prefabs
{
    public static GameObject[] Tanks;
    public static GameObject InfoView;
    public static GameObject Explosion;
    public static GameObject Pickup;

    public static void Build()
    {
        Asset = true;
        // The explosion is built first because the bullet's finish muzzle, the rockets and the
        // bomb all reference it.
        Explosion = Effect("Explosion", 0.5f);
        Pickup = EngineHost.CreatePrefab("PickupEffect");
        Add<Core.AutoDestruct>(Pickup, "_destructTime", 1f);
        // The wreck is built before the tanks, since each tank's TankMain points at it.
        GameObject wreck = Wreck();
        GameObject shell = EngineHost.CreatePrefab("Shell");
        Renderer(shell, "Shell");
        GameObject bullet = EngineHost.CreatePrefab("Bullet_0_Stand");
        bullet.tag = "Bullet";
        Add<Bullet_0_Stand>(bullet, "_departPrefs", new[] { shell }, "_gravity", new Vector3(0f, -0.3f, 0f), "_startSpeed", 60f,
            "_lifeTime", 2f, "_startMuzzle", Set(new Bullet.Muzzle(), "_explPref", Effect("MuzzleFlash", 0.1f), "_lifeTime", 0.3f),
            "_finishMuzzle", Set(new Bullet.Muzzle(), "_explPref", Explosion, "_lifeTime", 1f));
        // Registered under the Resources path the scripts load it from.
        Resources.RegisterPrefab("Bullets/Bullet_0_Stand", bullet);
        // Rocket damage is 60, 45 and 30 for the big, middle and small rockets.
        Rocket("RocketBig", 60f);
        Rocket("RocketMiddle", 45f);
        Rocket("RocketSmall", 30f);
        GameObject bomb = EngineHost.CreatePrefab("BombMain");
        // A 2 by 2 by 2 trigger whose center is raised to y 1, so it spans y 0 to 2 above the
        // pivot.
        Trigger(bomb, new Vector3(2f, 2f, 2f));
        Renderer(bomb, "Bomb");
        Add<Bomb>(bomb, "_explPref", Explosion);
        Resources.RegisterPrefab("PowerUps/BombMain", bomb);
        Tanks = Enumerable.Range(0, 3).Select(i => Tank(i, wreck)).ToArray();
        InfoView = Tooltip();
        Asset = false;
    }

    // Root: Rigidbody, TankMain, TankVisual, TankGameModel, AudioSource; children as TankMain,
    // TankMover and TankShooter look them up; one hull box on layer 9.
    private static GameObject Tank(int type, GameObject wreck)
    {
        GameObject t = EngineHost.CreatePrefab("Tank" + type);
        t.tag = "Tank";
        Transform r = t.transform;
        GameObject body = Go("Body", r);
        GameObject tower = Go("Tower", body.transform, 0f, 1.5f, 0f);
        GameObject cannon = Go("Cannon", tower.transform, 0f, 0.2f, 0.5f);
        Go("ShootPoint", cannon.transform, 0f, 0f, 2.5f);
        Go("Target", r, 0f, 2f, 30f);
        Transform dots = Go("CollidersAndDots", r).transform;
        Go("RightRayDot", dots, 1f, 0.5f, 0f);
        Go("LeftRayDot", dots, -1f, 0.5f, 0f);
        GameObject hull = Go("Hull", dots);
        // Only the hull collider is put on layer 9.
        hull.layer = 9;
        BoxCollider box = hull.AddComponent<BoxCollider>();
        box.center = new Vector3(0f, 1f, 0f);
        // With its center at y 1 and height 2, the hull box spans y 0 to 2: 2.4 wide and 4 long.
        box.size = new Vector3(2.4f, 2f, 4f);
        Renderer[] meshes =
        {
            Renderer(body, "Hull" + type), Renderer(tower, "Tower" + type), Renderer(cannon, "Cannon"),
            Renderer(Go("Track_R", r, 1.1f, 0.4f, 0f), "Track"), Renderer(Go("Track_L", r, -1.1f, 0.4f, 0f), "Track")
        };
        Go("PlantPoint", r, 0f, 0.5f, -3.5f);
        GameObject aim = Go("Aim", r);
        Add<AimLookAt>(aim, "_aimMarker", Off(Go("AimMarker", aim.transform, 0f, 3f, 0f)), "_lockMarker", Off(Go("LockMarker", aim.transform, 0f, 3f, 0f)));
        Rigidbody rb = t.AddComponent<Rigidbody>();
        rb.mass = 100f;
        Set(rb, "_drag", 1f, "_angularDrag", 5f);
        // 4410 mono samples at 44100 Hz, which makes a 0.1 second clip.
        t.AddComponent<AudioSource>().clip = AudioClip.Create("Shot", 4410, 1, 44100, false);
        TankVisual visual = Add<TankVisual>(t, "_meshes", meshes, "_colliders", new Collider[] { box }, "_bubble", Off(Go("Bubble", r)),
            "_boosters", new[] { Off(Go("Booster_L", r, -0.6f, 0.8f, -2.2f)), Off(Go("Booster_R", r, 0.6f, 0.8f, -2.2f)) });
        Add<TankMain>(t, "_destroyedPref", wreck, "_visual", visual, "_gameModel", t.AddComponent<TankGameModel>());
        return t;
    }

    // The wreck: three parts thrown by TankDestroy.
    private static GameObject Wreck()
    {
        GameObject w = EngineHost.CreatePrefab("TankWreck");
        Rigidbody[] parts = new[] { "WreckHull", "WreckTower", "WreckCannon" }.Select((n, i) =>
        {
            // The parts are stacked at y 0.5, 1.2 and 1.9.
            GameObject part = Go(n, w.transform, 0f, 0.5f + i * 0.7f, 0f);
            Renderer(part, n);
            Rigidbody rb = part.AddComponent<Rigidbody>();
            rb.mass = 10f;
            return rb;
        }).ToArray();
        Add<TankDestroy>(w, "_explForce", 1500f, "_explRadius", 6f, "_lifeTime", 3f, "_rigidBodyes", parts);
        return w;
    }

    private static void Rocket(string name, float damage)
    {
        GameObject rocket = EngineHost.CreatePrefab(name);
        GameObject body = Go("Body", rocket.transform);
        Renderer(body, name);
        Add<Rocket>(rocket, "_explPref", Explosion, "_bodyTransform", body.transform, "_damage", damage);
        Resources.RegisterPrefab("PowerUps/" + name, rocket);
    }

    // A one-shot particle effect that removes itself when it has died out.
    private static GameObject Effect(string name, float duration)
    {
        GameObject e = EngineHost.CreatePrefab(name);
        // Start lifetime equals duration and looping is off, so the system dies out once and the
        // auto-destruct component can remove it.
        Set(e.AddComponent<ParticleSystem>(), "_duration", duration, "_loop", false, "_startLifetime", duration);
        e.AddComponent<CFX_AutoDestructShuriken>();
        Add<CFX_InspectorHelp>(e, "Title", name, "Locked", true);
        return e;
    }

    // The tooltip: a UI view with a body text in each of its four corner containers.
    private static GameObject Tooltip()
    {
        GameObject view = Go("InfoView", EngineHost.CreatePrefab("InfoViewAsset").transform, ui: true);
        // InfoContainer is a non-public nested type, so the list of it has to be built through
        // reflection.
        Type containerType = typeof(InfoNotificationView).GetNestedType("InfoContainer", BindingFlags.NonPublic);
        IList containers = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(containerType));
        List<UnityEngine.UI.Text> bodies = new List<UnityEngine.UI.Text>();
        foreach (InfoNotificationView.InfoPositionType corner in Enum.GetValues(typeof(InfoNotificationView.InfoPositionType)))
        {
            GameObject c = Go(corner.ToString(), view.transform, ui: true);
            bodies.Add(Go("Body", c.transform, ui: true).AddComponent<UnityEngine.UI.Text>());
            // The true argument lets Activator use a non-public constructor.
            containers.Add(Set(Activator.CreateInstance(containerType, true), "View", c, "PositionID", corner));
        }
        Add<InfoNotificationView>(view, "_bodies", bodies.ToArray(), "_rect", view.transform, "_containers", containers,
            "_destructionTime", 10f, "_useUnscaledTime", true);
        return view;
    }

    public static Renderer Renderer(GameObject go, string material)
    {
        MeshRenderer r = go.AddComponent<MeshRenderer>();
        r.sharedMaterial = new Material(Shader.Find("Standard")) { name = material };
        return r;
    }

    public static BoxCollider Trigger(GameObject go, Vector3 size)
    {
        BoxCollider c = go.AddComponent<BoxCollider>();
        c.isTrigger = true;
        c.size = size;
        // The center is raised by half the height so the box rests on the pivot; size y 2 gives
        // center y 1.
        c.center = new Vector3(0f, size.y / 2f, 0f);
        return c;
    }

    private static GameObject Off(GameObject go)
    {
        go.SetActive(false);
        return go;
    }
}
