using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ixberex;
using SydaTia.Game;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Start
{
    /// <summary>
    /// The prefabs that the code loads by name, as the project's asset folder would hold them. Art
    /// stays blank: a serialized reference gets a placeholder child named after its field.
    /// </summary>
    public static class Prefabs
    {
        public static readonly string[] FloorMaterials = { "Mat_Floor_0", "Mat_Floor_1", "Mat_Floor_2" };

        // The spots every level records, in world space (a level is placed at y -0.3).
        public static readonly Vector3 BallSpot = new Vector3(0f, 0.35f, -3f);
        public static readonly Vector3 HoleSpot = new Vector3(0f, 0f, 4f);

        // The effects that EffectControl pools.
        private static readonly string[] s_Effects =
            { "p_Correct", "p_SoftPunchHeavy", "Whoosh-in", "bombHeart", "show_heart", "bombHeart_Small", "Eff_DiamondBigGet" };

        // Arrays sized as the code reads them; any other gets one element.
        private static readonly Dictionary<string, int> s_ArraySizes = new Dictionary<string, int>
        {
            { "m_TogglesProgress", 5 }, { "m_Signs", 7 }, { "m_ObjLifes", 3 }, { "m_Toggles", 3 },
        };

        // Templates that a panel copies once a row, and the component each copy needs.
        private static readonly Dictionary<string, Type> s_Cells = new Dictionary<string, Type>
        {
            { "WheelPanel.m_ObjWheelBase", typeof(WheelObjBase) },
            { "RedeemPanel.m_ObjBase", typeof(CardPrefab) },
            { "MainPanel.m_ListView", typeof(MainItemSkin) },
        };

        // Fields placed under another field's object, so that hiding that one hides them too.
        private static readonly Dictionary<string, string> s_Parents = new Dictionary<string, string>
        {
            { "MainPanel.m_BtnStart", "m_GameModel" }, { "MainPanel.m_BtnClassic", "m_GameModel" },
            { "MainPanel.m_BtnSkin", "m_GameModel" }, { "MainPanel.m_TxtLevel", "m_GameModel" },
            { "MainPanel.m_ListView", "m_SkinModel" }, { "MainPanel.m_BtnBack", "m_SkinModel" },
            { "WheelDesCtrller.m_TxtDes", "m_ImgBg" },
        };

        public static void RegisterAll()
        {
            // Every UIID names a panel class and its prefab; MaskPanel is the framework's.
            foreach (string name in Enum.GetNames(typeof(UIID)))
                RegisterPanel(name, typeof(UIID).Assembly.GetType("SydaTia.Game." + name));
            RegisterPanel(EngineUI.MaskPanel.ToString(), typeof(MyMaskPanel));

            RegisterBalls();
            RegisterGround();
            RegisterLevels();

            GameObject box = EngineHost.NewTemplate("p_BoxPrize");
            box.AddComponent<BoxCollider>().isTrigger = true;
            SetField(box.AddComponent<BoxPrizeChecker>(), "m_Body", Child(box, "Body").AddComponent<MeshRenderer>().transform);
            EngineHost.RegisterAsset("p_BoxPrize", box);

            foreach (string name in s_Effects)
            {
                GameObject effect = EngineHost.NewTemplate(name);
                ParticleSystem.MainModule main = effect.AddComponent<ParticleSystem>().main;
                main.loop = false;
                main.duration = 0.3f;
                main.startLifetimeMultiplier = 0.3f;
                EngineHost.RegisterAsset(name, effect);
            }
            foreach (string name in FloorMaterials)
                EngineHost.RegisterAsset(name, new Material(Shader.Find("Standard")) { name = name });
        }

        /// <summary>
        /// A new child (components come after parenting, so a template's children stay templates).
        /// </summary>
        public static GameObject Child(GameObject parent, string name, Vector3 localPosition = default)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = localPosition;
            return go;
        }

        /// <summary>
        /// Sets a field by name, private or inherited, as the inspector does.
        /// </summary>
        public static void SetField(object target, string name, object value)
        {
            FindField(target.GetType(), name).SetValue(target, value);
        }

        public static FieldInfo FindField(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
                if (t.GetField(name, flags) != null)
                    return t.GetField(name, flags);
            return null;
        }

        private static void RegisterPanel(string name, Type type)
        {
            if (type == null)
            {
                EngineHost.Output.WriteLine("prefab " + name + ": no panel class");
                return;
            }
            EngineHost.RegisterAsset(name, Template(name, type));
        }

        private static GameObject Template(string name, Type type)
        {
            GameObject root = EngineHost.NewTemplate(name);
            root.AddComponent<RectTransform>();
            Fill(root.AddComponent(type), root, 0);
            return root;
        }

        /// <summary>
        /// Gives each empty serialized reference of owner (public and [SerializeField] fields) a
        /// placeholder; fields with a parent in s_Parents come second, under that parent.
        /// </summary>
        private static void Fill(Component owner, GameObject root, int depth)
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = owner.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => f.IsPublic ? !f.IsDefined(typeof(NonSerializedAttribute), false) : f.IsDefined(typeof(SerializeField), false)));
            string prefix = owner.GetType().Name + ".";
            foreach (FieldInfo field in fields.OrderBy(f => s_Parents.ContainsKey(prefix + f.Name)))
            {
                object current = field.GetValue(owner);
                if (current is Object obj ? obj != null : current != null)
                    continue;
                string parent;
                GameObject under = root;
                if (s_Parents.TryGetValue(prefix + field.Name, out parent))
                {
                    object value = FindField(owner.GetType(), parent).GetValue(owner);
                    under = value as GameObject ?? ((Component)value).gameObject;
                }
                Type cell;
                s_Cells.TryGetValue(prefix + field.Name, out cell);
                object made = Make(field.FieldType, under, field.Name, depth, cell);
                if (made != null)
                    field.SetValue(owner, made);
            }
        }

        /// <summary>
        /// A placeholder for a field's type: arrays and lists get their elements, sprites and other
        /// art stay null.
        /// </summary>
        private static object Make(Type type, GameObject root, string name, int depth, Type cell)
        {
            bool isList = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
            if (type.IsArray || isList)
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                int size;
                if (!typeof(Object).IsAssignableFrom(element))
                    return null;
                if (!s_ArraySizes.TryGetValue(name, out size))
                    size = 1;
                IList items = type.IsArray ? Array.CreateInstance(element, size) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < size; i++)
                {
                    object item = Make(element, root, name + "[" + i + "]", depth, null);
                    if (type.IsArray)
                        items[i] = item;
                    else
                        items.Add(item);
                }
                return items;
            }
            if (type == typeof(GameObject) && cell != null)
            {
                // A template copied once a row is a prefab of its own, as a project asset would be.
                GameObject template = Template(cell.Name, cell);
                EngineHost.RegisterAsset(cell.Name, template);
                return template;
            }
            if (type == typeof(GameObject))
                return Child(root, name);
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || depth > 3)
                return null;

            GameObject go = Child(root, name);
            go.AddComponent<RectTransform>();
            if (type == typeof(Transform) || type == typeof(RectTransform))
                return go.transform;
            Component component = go.AddComponent(type);
            if (component is UGridListView && cell != null)
            {
                // The list copies a hidden child of its own, one a row.
                GameObject template = Template(cell.Name, cell);
                template.transform.SetParent(go.transform, false);
                template.SetActive(false);
                SetField(component, "m_CellTemplate", template);
            }
            // GamingPanel finds a child "Image" under each progress toggle.
            if (component is Toggle)
                Child(go, "Image").AddComponent<Image>();
            if (component is Text text)
                text.text = "";
            // The box guide starts clear and fades in when shown.
            if (component is Graphic graphic && root.GetComponent<BallLoveHandler>() != null)
                graphic.color = Color.clear;
            if (component is MonoBehaviour && type.Assembly == typeof(UIID).Assembly)
                Fill(component, go, depth + 1);
            return component;
        }

        /// <summary>
        /// Every ball skin of the ball table (a BallBase with its body and trail) and target skin.
        /// </summary>
        private static void RegisterBalls()
        {
            foreach (string name in TDBallTable.dataList.Select(x => x.skin).Append("p_BaseBall").Distinct())
            {
                GameObject ball = EngineHost.NewTemplate(name);
                ball.AddComponent<SphereCollider>();
                ball.AddComponent<Rigidbody>();
                SetField(ball.AddComponent<BallBase>(), "m_Trail", Child(ball, "Trail").AddComponent<TrailRenderer>());
                EngineHost.RegisterAsset(name, ball);
            }
            foreach (string name in TDBallTable.dataList.Select(x => x.targetSkin).Where(x => !string.IsNullOrEmpty(x)).Distinct())
            {
                GameObject target = EngineHost.NewTemplate(name);
                target.AddComponent<MeshRenderer>();
                EngineHost.RegisterAsset(name, target);
            }
        }

        /// <summary>
        /// p_Ground: the floor's renderer and, as a child, the hole ("Target") with its body and firefly.
        /// </summary>
        private static void RegisterGround()
        {
            GameObject ground = EngineHost.NewTemplate("p_Ground");
            SetField(ground.AddComponent<CentripetalChecker>(), "m_Renderer", ground.AddComponent<MeshRenderer>());
            GameObject hole = Child(ground, "Target", new Vector3(0f, 0.04375f, 0f));
            hole.AddComponent<Rigidbody>().isKinematic = true;
            TargetBase target = hole.AddComponent<TargetBase>();
            target.firefly = Child(hole, "Firefly");
            target.firefly.AddComponent<ParticleSystem>();
            EngineHost.RegisterAsset("p_Ground", ground);
        }

        /// <summary>
        /// Every level of the level table and the three fixed first ones: the recorder with the
        /// ball's and hole's spots, a BingoChecker "Hole", and walls of each kind.
        /// </summary>
        private static void RegisterLevels()
        {
            IEnumerable<string> names = new[] { Define.CONST_LEVEL1, Define.CONST_LEVEL2, Define.CONST_LEVEL3 }
                .Concat(TDTableLoader.Load("TDLevel").Select(row => row["prefabName"])).Distinct();
            Vector3 lift = new Vector3(0f, 0.3f, 0f);
            foreach (string name in names)
            {
                GameObject level = EngineHost.NewTemplate(name);
                level.AddComponent<LevelMonoRecorder>().UpdatePos(BallSpot, HoleSpot);

                GameObject hole = Child(level, "Hole", HoleSpot + lift);
                hole.AddComponent<SphereCollider>().isTrigger = true;
                hole.AddComponent<BingoChecker>();

                Wall<WallBase>(level, "Wall", new Vector3(-3f, 0.3f, 0f));
                SetField(Wall<WallBase>(level, "DeathWall", new Vector3(3f, 0.3f, 0f)), "m_HitDeath", true);
                SetField(Wall<WallBase>(level, "BounceWall", new Vector3(0f, 0.3f, -6f)), "m_BounceMultiRatio", 2f);
                Wall<EnableFlyWall>(level, "FlyWall", new Vector3(-2f, 0.3f, -1f));

                // A gateway pair: each sends the ball to the other's door.
                GatewayWall gateA = Wall<GatewayWall>(level, "GatewayA", new Vector3(-3f, 0.3f, 3f));
                GatewayWall gateB = Wall<GatewayWall>(level, "GatewayB", new Vector3(3f, 0.3f, -3f));
                SetField(gateA, "m_OutDoor", gateB);
                SetField(gateB, "m_OutDoor", gateA);
                SetField(gateA, "m_DoorRoot", Child(gateA.gameObject, "Door", new Vector3(1f, 0f, 0f)).transform);
                SetField(gateB, "m_DoorRoot", Child(gateB.gameObject, "Door", new Vector3(-1f, 0f, 0f)).transform);

                GameObject floor = Child(level, "Floor", lift);
                floor.AddComponent<BoxCollider>().isTrigger = true;
                floor.AddComponent<SpriteRenderer>();
                floor.AddComponent<FloorTrigger>();

                GameObject shape = Child(level, "Shape", new Vector3(2f, 0.3f, 2f));
                shape.AddComponent<MeshRenderer>();
                ShapeSetter setter = shape.AddComponent<ShapeSetter>();
                SetField(setter, "m_AnimationCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
                SetField(setter, "m_TargetScaleValue", new Vector3(1.5f, 1f, 1.5f));

                EngineHost.RegisterAsset(name, level);
            }
        }

        private static T Wall<T>(GameObject level, string name, Vector3 position) where T : WallBase
        {
            GameObject wall = Child(level, name, position);
            wall.AddComponent<BoxCollider>();
            wall.AddComponent<MeshRenderer>();
            return wall.AddComponent<T>();
        }
    }
}
