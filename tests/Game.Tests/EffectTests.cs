// Jobs 19, 20 and 21: the effect scripts, MaterialFactory and the wheel, the tween examples.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Xunit;

public class EffectTests : GameTest
{
    private static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 0.05f, expected + " != " + actual);

    [Fact]
    public void EffectScriptsAnimateFollowAndCleanUp()
    {
        TankMain player = Race();
        // TankCamera: behind and above the tank, looking at it.
        player.GetRigidBody().isKinematic = true;
        Frames(100);
        Transform camera = GameObject.FindGameObjectWithTag("MainCamera").transform;
        Near(player.transform.position + player.transform.TransformVector(new Vector3(0f, 4f, -9f)), camera.position);
        Assert.True(Vector3.Dot(camera.forward, (player.transform.position - camera.position).normalized) > 0.95f);
        // TextureRotator drifts the ground; OffsetMat_Scr steps the banner by 0.2 every 0.5 s and
        // starts over.
        Material ground = Find("Ground").GetComponent<MeshRenderer>().material;
        Vector2 drift = ground.GetTextureOffset("_MainTex");
        Material banner = Find("Banner").GetComponent<MeshRenderer>().materials[0];
        float[] steps = Enumerable.Range(0, 8).Select(i =>
        {
            Frames(25);
            return banner.GetTextureOffset("_MainTex").x;
        }).ToArray();
        Assert.NotEqual(drift, ground.GetTextureOffset("_MainTex"));
        Assert.All(steps.Zip(steps.Skip(1), (a, b) => b == 0f || Math.Abs(b - a - 0.2f) < 0.001f), Assert.True);
        Assert.Contains(0f, steps.Skip(1));
        // PowerUpBtn: a new power-up's button can be pressed after 4.5 s.
        player.SetPowerUp(PUType.Jump);
        Frames(2);
        Button button = Get<Button>("PU_Jump");
        Assert.False(button.interactable);
        Frames(220);
        Assert.False(button.interactable);
        Frames(10);
        Assert.True(button.interactable);
        // DigustingScript: the shade shows with the no-energy window.
        Assert.False(Get<Image>("Shade").enabled);
        MenuManager.Instance.ShowMenu(8);
        Frames(1);
        Assert.True(Get<Image>("Shade").enabled);
        // CFX_AutoDestructShuriken and AutoDestruct: effects go when their particles die, or after 1 s.
        GameObject explosion = UnityEngine.Object.Instantiate(Prefabs.Explosion);
        GameObject pickup = UnityEngine.Object.Instantiate(Prefabs.Pickup);
        Frames(45);
        Assert.True(explosion != null && pickup != null);
        Frames(30);
        Assert.True(explosion == null && pickup == null);
        // CFX_InspectorHelp's editor item unlocks it.
        CFX_InspectorHelp help = Prefabs.Explosion.GetComponent<CFX_InspectorHelp>();
        Program.Click(help.gameObject, "Unlock editing", null);
        Assert.False(help.Locked);
        // TanksRotator: the garage podiums settle at 120 degrees and follow a drag.
        MenuManager.Instance.ShowMenu(1);
        TanksRotator rotator = Get<TanksRotator>("GaragePodiums");
        Transform podium = Find("Podium0").transform;
        Frames(100);
        Assert.Equal(120f, podium.eulerAngles.y, 0);
        rotator.OnFingerDown();
        Input.SetAxis("Mouse X", 1f);
        Frames(20);
        rotator.OnFingerUp();
        Assert.InRange(podium.eulerAngles.y, 80f, 119f);
    }

    [Fact]
    public void MaterialFactoryKeepsOneMaterialPerShaderAndTheWheelDrivesItsMotionMaterial()
    {
        Shader.Register("Hidden/Post FX/Bloom");
        MaterialFactory factory = new MaterialFactory();
        Material bloom = factory.Get("Hidden/Post FX/Bloom");
        Assert.Same(bloom, factory.Get("Hidden/Post FX/Bloom"));
        Assert.Equal("PostFX - Bloom", bloom.name);
        Assert.Equal(HideFlags.DontSave, bloom.hideFlags);
        Assert.Throws<ArgumentException>(() => factory.Get("Hidden/Post FX/Missing"));
        factory.Dispose();
        Frames(1);
        Assert.True(bloom == null);
        Assert.NotSame(bloom, factory.Get("Hidden/Post FX/Bloom"));
        // The up arrow spins the wheel backwards; the spin drives the motion amount, at most 0.25.
        Start();
        Rigidbody wheel = Get<Rigidbody>("Wheel");
        Material motion = Get<Renderer>("Wheel").material;
        Input.SetKey(KeyCode.UpArrow, true);
        Frames(20);
        Assert.True(wheel.angularVelocity.x < -5f);
        Assert.Equal(-wheel.angularVelocity.x / 100f, motion.GetFloat("_MotionAmount"), 2);
        Frames(300);
        Assert.Equal(0.25f, motion.GetFloat("_MotionAmount"));
        Input.SetKey(KeyCode.UpArrow, false);
        Input.SetKey(KeyCode.DownArrow, true);
        Frames(600);
        Assert.Equal(-0.25f, motion.GetFloat("_MotionAmount"));
    }

    [Fact]
    public void TweenExamplesMoveYoyoAndPlayTheirSequence()
    {
        Start(null, 1);
        Transform a = Find("CubeA").transform, b = Find("CubeB").transform, s = Find("SeqTarget").transform;
        Frames(51);
        Near(new Vector3(-302f, 2f, 0f), a.position);
        Near(new Vector3(-299f, 2f, 0f), b.position);
        Assert.Equal(2f, s.position.y, 2);
        Assert.Equal(135f, s.eulerAngles.y, 1);
        Frames(50);
        Near(new Vector3(-300f, 0f, 0f), a.position);
        Near(new Vector3(-297f, 0f, 0f), b.position);
        Near(new Vector3(-290f, 2f, 0f), s.position);
        Assert.Equal(0.2f, s.localScale.y, 2);
        Frames(100);
        Near(new Vector3(-294f, 0f, 0f), s.position);
        Assert.Equal(1f, s.localScale.y, 2);
        // Four loops of the sequence, then it rests; the cubes go on.
        Frames(250);
        Near(new Vector3(-302f, 2f, 0f), a.position);
        Near(new Vector3(-294f, 0f, 0f), s.position);
        Assert.Equal(0f, s.eulerAngles.y, 1);
    }
}
