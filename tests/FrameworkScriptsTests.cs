using System;
using System.Linq;
using System.Reflection;
using DigitalRuby.ThunderAndLightning;
using Echo;
using Fox;
using SimpleLogChannels;
using SplineKitPro;
using UnityEngine;
using UnityStandardAssets.Water;
using VelvaLia;
using Xunit;

namespace Tests
{
    /// <summary>The loose scripts: their result is what they set on objects, materials and shader globals.</summary>
    public class FrameworkScriptsTests : StartTest
    {
        /// <summary>An inactive object with the component, so fields can be set before it wakes.</summary>
        static T Sleeping<T>(string name, out GameObject go) where T : Component
        {
            go = new GameObject(name);
            go.SetActive(false);
            return go.AddComponent<T>();
        }

        static MeshRenderer Rendered(string name)
        {
            MeshRenderer r = new GameObject(name).AddComponent<MeshRenderer>();
            r.sharedMaterial = new Material(Shader.Find("Standard"));
            return r;
        }

        [Fact]
        public void WaterDisplacementSwitchesTheKeywordPair()
        {
            GerstnerDisplace displace = new GameObject("Water").AddComponent<GerstnerDisplace>();
            Assert.True(Shader.IsKeywordEnabled("WATER_VERTEX_DISPLACEMENT_ON"));
            Assert.False(Shader.IsKeywordEnabled("WATER_VERTEX_DISPLACEMENT_OFF"));
            displace.enabled = false;
            Assert.True(Shader.IsKeywordEnabled("WATER_VERTEX_DISPLACEMENT_OFF"));
            Assert.False(Shader.IsKeywordEnabled("WATER_VERTEX_DISPLACEMENT_ON"));
        }

        [Fact]
        public void WaterTakesTheSpecularLightsDirection()
        {
            SpecularLighting spec = new GameObject("Water").AddComponent<SpecularLighting>();
            Material water = spec.GetComponent<WaterBase>().sharedMaterial = new Material(Shader.Find("Water"));
            spec.specularLight = new GameObject("Sun").transform;
            spec.specularLight.rotation = Quaternion.Euler(90, 0, 0);
            EngineHost.Frame();
            Assert.Equal(-1f, water.GetVector("_WorldLightDir").y, 4);
        }

        [Fact]
        public void MaskScalesToItsParentsWidth()
        {
            RectTransform panel = (RectTransform)new GameObject("Panel", typeof(RectTransform)).transform;
            panel.sizeDelta = new Vector2(300, 50);
            ScaleMaskRT mask = new GameObject("Mask").AddComponent<ScaleMaskRT>();
            mask.ParentRect = panel;
            mask.UpdateEveryFrame = true;
            EngineHost.Frame();
            Assert.Equal(300f, mask.transform.localScale.x);
            panel.sizeDelta = new Vector2(120, 50);
            EngineHost.Frame();
            Assert.Equal(120f, mask.transform.localScale.x);
        }

        [Fact]
        public void AnchorSitsOnTheSplineOrStaysWithoutOne()
        {
            GameObject spline = new GameObject("Spline", typeof(SKSpline));
            for (int i = 0; i < 2; i++)
            {
                GameObject node = new GameObject("Node", typeof(SKNode));
                node.transform.SetParent(spline.transform);
                node.transform.position = new Vector3(i * 10, 0, 0);
            }
            SKAnchorNode anchor = new GameObject("Anchor").AddComponent<SKAnchorNode>();
            anchor.transform.SetParent(spline.transform);
            anchor.SetStartTValue(0.5f);
            Assert.Equal(0.5f, anchor.tVal);
            Assert.Equal(5f, anchor.transform.position.x, 3);

            SKAnchorNode lone = new GameObject("Lone", typeof(SKSpline)).AddComponent<SKAnchorNode>();
            lone.transform.position = new Vector3(0, 7, 0);
            lone.SetStartTValue(0.5f);
            Assert.Equal(0f, lone.tVal);
            Assert.Equal(7f, lone.transform.position.y);
        }

        [Fact]
        public void SpawnersPlaceTheirCopiesWhichHide()
        {
            GameObject item = new GameObject("Item", typeof(MakeMeInactive));
            item.transform.SetParent(PrefabHolder().transform);
            new GameObject("Cloner").AddComponent<Cloner>().m_testitem = item;
            InstantiateIt many = new GameObject("Many").AddComponent<InstantiateIt>();
            many.m_prefab = item;
            many.m_count = 3;
            EngineHost.Frame();
            MakeMeInactive[] copies = UnityEngine.Object.FindObjectsOfType<MakeMeInactive>();
            Assert.Equal(new[] { 0f, 5f, 10f, 10f }, copies.Select(c => c.transform.position.x).OrderBy(x => x));
            copies[0].MakeInactive();
            Assert.False(copies[0].gameObject.activeSelf);
        }

        [Fact]
        public void QuitEndsTheGame()
        {
            Boot();
            new GameObject("Quit").AddComponent<QuitButtonPressed>().Quit();
            Assert.Equal("EndGameState", EchoStateMachine.s_currentState);
        }

        [Fact]
        public void MaterialScriptsSetTheirShaderValues()
        {
            MeshRenderer sign = Rendered("Sign");
            sign.gameObject.AddComponent<ColorizeSign>();
            Assert.Contains(sign.material.GetColor("_WindowColor"), new[] { Color.magenta, Color.green, Color.yellow });

            ESPUVScroller scroller = Rendered("Belt").gameObject.AddComponent<ESPUVScroller>();
            scroller.UScrollSpeed = 0.5f;
            scroller.VScrollSpeed = 0.25f;
            new GameObject("Tint").AddComponent<LevelTintControl>();
            new GameObject("Curve").AddComponent<CurveTester>();
            LineRenderer line = new GameObject("Line", typeof(LineAnimScript)).AddComponent<LineRenderer>();
            new GameObject("Shadows").AddComponent<TALDEVANShadowControl>();
            MeshRenderer fur = Rendered("Fur");
            fur.gameObject.AddComponent<FurTexture>().Density = 50;
            EngineHost.RunFor(2.5f);

            // the scripts' own values: 2.5 s of scrolling, 150 steps of 0.2 turned back past 2 each way, the white
            // tint, the line's blank colours and no shadows
            Vector2 offset = scroller.GetComponent<Renderer>().material.GetTextureOffset("_MainTex");
            Assert.Equal(0.25f, offset.x, 4);
            Assert.Equal(0.625f, offset.y, 4);
            Assert.Equal(-0.6f, Shader.GetGlobalVector("_gCurvature").x, 4);
            Assert.Equal(Color.white, Shader.GetGlobalColor("GlobalLevelTint"));
            Assert.Equal(default(Color), line.startColor);
            Assert.Equal(default(Color), line.endColor);
            Assert.Equal(0f, QualitySettings.shadowDistance);
            QualitySettings.shadowDistance = 150f;
            Texture2D tex = (Texture2D)fur.sharedMaterial.GetTexture("_FurTex");
            int red = 0;
            for (int x = 0; x < 128; x++)
                for (int y = 0; y < 128; y++)
                    if (tex.GetPixel(x, y).r == 1f) red++;
            Assert.InRange(red, 40, 50);
        }

        [Fact]
        public void LightmapsAreRestored()
        {
            TALDEVANLightMapBake bake = Sleeping<TALDEVANLightMapBake>("Baked", out GameObject baked);
            MeshRenderer r = Rendered("Rock");
            Type infoType = typeof(TALDEVANLightMapBake).GetNestedType("RendererInfo", BindingFlags.NonPublic);
            object info = Activator.CreateInstance(infoType);
            infoType.GetField("renderer").SetValue(info, r);
            infoType.GetField("lightmapIndex").SetValue(info, 2);
            infoType.GetField("lightmapOffsetScale").SetValue(info, new Vector4(0.5f, 0.5f, 0.25f, 0f));
            Array infos = Array.CreateInstance(infoType, 1);
            infos.SetValue(info, 0);
            Set(bake, "m_RendererInfo", infos);
            baked.SetActive(true);
            Assert.Equal(2, r.lightmapIndex);
            Assert.Equal(new Vector4(0.5f, 0.5f, 0.25f, 0f), r.lightmapScaleOffset);
        }

        [Fact]
        public void ParticlesRunWhileTimeIsStopped()
        {
            GameObject fx = new GameObject("Fx");
            ParticleSystem sparks = new GameObject("Sparks").AddComponent<ParticleSystem>();
            sparks.transform.SetParent(fx.transform);
            sparks.duration = 5f;
            fx.AddComponent<NoPauseParticle>();
            Time.timeScale = 0f;
            try
            {
                EngineHost.Frames(30);
                Assert.Equal(0.5f, sparks.time, 3);
            }
            finally { Time.timeScale = 1f; }
        }

        [Fact]
        public void DamageFlashRisesThenFades()
        {
            MeshRenderer hull = Rendered("Hull"), turret = Rendered("Turret");
            TakeDamageFlash flash = Sleeping<TakeDamageFlash>("Car", out GameObject car);
            flash.m_flashableItems.AddRange(new[] { hull.gameObject, turret.gameObject, null });
            car.SetActive(true);
            flash.Flash();
            EngineHost.RunFor(0.1f);
            Assert.Equal(0.4f, hull.material.GetFloat("_Flash"), 3);
            Assert.Equal(0.4f, turret.material.GetFloat("_Flash"), 3);
            EngineHost.RunFor(0.55f);
            Assert.Equal(0f, hull.material.GetFloat("_Flash"), 3);
            Assert.Equal(0f, turret.material.GetFloat("_Flash"), 3);
        }

        [Fact]
        public void PanelFadesInAndOutAndHides()
        {
            PanelFader fader = new GameObject("Panel").AddComponent<PanelFader>();
            CanvasGroup group = fader.GetComponent<CanvasGroup>();
            fader.FadeOut(0.5f);
            EngineHost.RunFor(0.25f);
            Assert.InRange(group.alpha, 0.1f, 0.9f);
            fader.FadeIn(0.2f);
            EngineHost.RunFor(0.5f);
            Assert.True(fader.gameObject.activeSelf);
            Assert.Equal(1f, group.alpha);
            fader.FadeOut(0.2f);
            EngineHost.RunFor(0.25f);
            Assert.False(fader.gameObject.activeSelf);
            Assert.Equal(0f, group.alpha);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void MeterMarkerStacksDigitsAndPlacesTheText()
        {
            MeterMarker marker = Boot().PrefabFactory.GetSpecific("Signs", "Meter").GetComponent<MeterMarker>();
            for (int i = 0; i < 7; i++) marker.m_position[i] = new Vector3(i, 0, 0);

            marker.SetMileMark(123);
            Assert.Equal("1\n2\n3", marker.m_textMesh.text);
            Assert.Equal(new Vector3(3, 0, 0), marker.m_textMesh.transform.localPosition);
            marker.SetMileMark(1234567);
            Assert.Equal("1\n2\n3\n4\n5\n6", marker.m_textMesh.text);
            Assert.Equal(new Vector3(6, 0, 0), marker.m_textMesh.transform.localPosition);
        }

        [Fact]
        public void ResultsLightningMakesOneBolt()
        {
            Boot();
            Trigger("Go To Results");
            ResultsLightning results = UIManager.singleton.ShowDialog("ResultsDialog2").GetComponent<ResultsLightning>();
            results.MakeLightning(Vector3.zero, Vector3.one, 0f);
            LightningBoltParameters p = results.Bolt.Parameters;
            Assert.Equal(6, p.Generations);
            Assert.InRange(p.LifeTime, 1f / 30f, 0.3f);
        }

        [Fact]
        public void LogDemoLogsOncePerInterval()
        {
            string[] channels = { "Green Channel", "Sounds", "Physics", "Bob", "MyMessages" };
            new GameObject("Demo").AddComponent<SLCDemo>();
            EngineHost.Frame();
            SLCData data = (SLCData)typeof(SLC).GetField("s_data", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            int Count() => channels.Sum(c => data.GetChannel(c).m_logMessages.Count);
            int before = Count();
            EngineHost.RunFor(4.9f);
            Assert.Equal(before, Count());
            EngineHost.RunFor(0.2f);
            Assert.Equal(before + 1, Count());
        }
    }
}
