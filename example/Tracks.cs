// The start: the track scenes 1-3, each a loop (a circle, or two straights and two half circles) on a flat
// ground tagged Track, with four checkpoint lists (one lane each) and a few power-ups.
using System.Collections.Generic;
using Core.PowerUps;
using UnityEngine;
using UnityEngine.AI;
using static Host;

public static class Tracks
{
    private const int CheckPoints = 16;
    private static readonly float[] Straight = { 0f, 0f, 60f, 40f };
    private static readonly float[] Radius = { 0f, 35f, 20f, 30f };
    // The lane of each tank's list (the player's first) and how far behind its checkpoint it
    // respawns: inside the checkpoint's box, which it so passes at once.
    private static readonly float[] Lane = { 9f, -9f, -3f, 3f };
    private static readonly float[] Back = { 0f, 0f, 3f, 3f };

    private static float _straight;
    private static float _radius;
    private static float _length;

    public static void Build(int track)
    {
        _straight = Straight[track];
        _radius = Radius[track];
        _length = 2f * _straight + 2f * Mathf.PI * _radius;
        GameObject root = Go("Track" + track);
        root.SetActive(false);
        Transform r = root.transform;

        GameObject ground = Go("Ground", r, _radius, -0.5f, _straight / 2f);
        ground.tag = "Track";
        ground.AddComponent<BoxCollider>().size = new Vector3(2f * _radius + 200f, 1f, _straight + 2f * _radius + 200f);
        Prefabs.Renderer(ground, "Ground" + track);
        Add<TextureRotator>(ground, "_changePeriod", 3f, "_maxSpeed", 0.05f);
        GameObject banner = Go("Banner", r, -12f, 4f, _straight / 2f);
        Prefabs.Renderer(banner, "Banner");
        Add<OffsetMat_Scr>(banner, "_materialNum", 0, "_timeBeiond", 0.5f, "_offsetLength", 0.2f);

        Transform parent = Go("CheckPoints", r).transform;
        TrackManager.TrackStrcut[] lists = new TrackManager.TrackStrcut[4];
        for (int k = 0; k < 4; k++)
        {
            Transform points = Go("TankPoints_" + k, parent).transform;
            Transform dots = Go("ReturnDots_" + k, parent).transform;
            lists[k].NumberOfTank = k;
            lists[k].CheckPoints = new List<Transform>();
            lists[k].ReturnDots = new List<Transform>();
            for (int i = 0; i < CheckPoints; i++)
            {
                GameObject checkPoint = At("CheckPoint_" + i, points, i * _length / CheckPoints, Lane[k]);
                checkPoint.tag = "CheckPoint";
                Prefabs.Trigger(checkPoint, new Vector3(16f, 5f, 4f));
                lists[k].CheckPoints.Add(checkPoint.transform);
                lists[k].ReturnDots.Add(At("ReturnDot_" + i, dots, i * _length / CheckPoints, Lane[k], Back[k], 0.5f).transform);
            }
        }
        Add<TrackManager>(Go("TrackManager", r), "_startDot", At("StartDot", r, 0f, 0f).transform,
            "_finishDot", At("FinishDot", r, _length - 1f, 0f).transform, "_checkPointsParent", parent, "allStructs", lists);

        // Power-ups on the first quarter of the loop, one in each lane.
        for (int k = 0; k < 4; k++)
        {
            Bonus<PowerUpGetter>("PowerUp_" + k, r, 0.3f, Lane[k]);
            Bonus<Coin>("Coin_" + k, r, 0.5f, Lane[k]);
            // A speed line boosts a tank that comes from in front of it, so it faces back down the track.
            Transform line = Bonus<SpeedLine>("SpeedLine_" + k, r, 0.85f, Lane[k], "_fov", 0.5f).transform;
            line.rotation = line.rotation * Quaternion.Euler(0f, 180f, 0f);
        }
        Bonus<Healer>("Healer_0", r, 0.7f, Lane[0]);
        Bonus<Healer>("Healer_1", r, 0.7f, Lane[1]);
        Bonus<Puddle>("Puddle_2", r, 0.7f, Lane[2], "_speedRot", 40000f, "_speedRotMax", 1.5f);
        Bonus<Puddle>("Puddle_3", r, 0.7f, Lane[3], "_speedRot", 40000f, "_speedRotMax", 1.5f);
        // Barrels beside the loop, that shells destroy.
        for (int i = 0; i < 2; i++)
        {
            GameObject barrel = At("Barrel_" + i, r, 0.6f * _length / 4f, i == 0 ? 14f : -14f);
            BoxCollider box = barrel.AddComponent<BoxCollider>();
            box.center = new Vector3(0f, 0.75f, 0f);
            box.size = new Vector3(1f, 1.5f, 1f);
            Add<Core.RaceObjects.BaseObject>(barrel, "_destructionEffect", Prefabs.Explosion, "_health", 40f);
        }
        // What a bake of the scene leaves: the loop's centre line from the start round to the
        // finish, its band 12 m either side.
        Vector3[] centre = new Vector3[CheckPoints + 1];
        Quaternion way;
        for (int i = 0; i < CheckPoints; i++)
        {
            centre[i] = Along(i * _length / CheckPoints, out way);
        }
        centre[CheckPoints] = Along(_length - 1f, out way);
        NavMesh.RegisterTrack(centre, 12f);
        root.SetActive(true);
    }

    private static GameObject Bonus<T>(string name, Transform parent, float along, float lane, params object[] fields) where T : BaseRaceBonus
    {
        GameObject bonus = At(name, parent, along * _length / 4f, lane, 0f, 0.5f);
        Prefabs.Trigger(bonus, new Vector3(2f, 2f, 2f));
        Prefabs.Renderer(bonus, typeof(T).Name);
        Set(Add<T>(bonus, fields), "_pickupEffectPrefab", Prefabs.Pickup);
        return bonus;
    }

    // An object at distance s along the loop, facing the way round, moved sideways into a lane.
    private static GameObject At(string name, Transform parent, float s, float lane, float back = 0f, float up = 0f)
    {
        Quaternion rotation;
        Vector3 pos = Along(s, out rotation);
        GameObject go = Go(name, parent);
        go.transform.position = pos + rotation * new Vector3(lane, up, -back);
        go.transform.rotation = rotation;
        return go;
    }

    // The point at distance s along the loop's centre line, and the way round there.
    private static Vector3 Along(float s, out Quaternion rotation)
    {
        float straight = _straight, r = _radius, half = Mathf.PI * r;
        Vector3 pos, dir;
        if (s < straight)
        {
            pos = new Vector3(0f, 0f, s);
            dir = Vector3.forward;
        }
        else if ((s -= straight) < half)
        {
            float a = s / r;
            pos = new Vector3(r - r * Mathf.Cos(a), 0f, straight + r * Mathf.Sin(a));
            dir = new Vector3(Mathf.Sin(a), 0f, Mathf.Cos(a));
        }
        else if ((s -= half) < straight)
        {
            pos = new Vector3(2f * r, 0f, straight - s);
            dir = new Vector3(0f, 0f, -1f);
        }
        else
        {
            float a = (s - straight) / r;
            pos = new Vector3(r + r * Mathf.Cos(a), 0f, -r * Mathf.Sin(a));
            dir = new Vector3(-Mathf.Sin(a), 0f, -Mathf.Cos(a));
        }
        rotation = Quaternion.LookRotation(dir);
        return pos;
    }
}
