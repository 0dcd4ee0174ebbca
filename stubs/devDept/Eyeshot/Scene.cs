// Stands in for the devDept Eyeshot scene objects (layers, blocks, line types, legends, viewports, cameras, settings) and their keyed collections: real data, no drawing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    public enum viewType
    {
        Top, Bottom, Front, Rear, Left, Right,
        Isometric, Dimetric, Trimetric,
        FrontRight, FrontTop, FrontLeft, RightRear, RightTop, RearLeft, RearTop, LeftTop,
        TopFrontLeft, TopFrontRight, TopRearLeft, TopRearRight, IsoTopLeft,
        Other
    }

    public enum actionType
    {
        None, Rotate, Pan, Zoom, ZoomWindow,
        SelectByBox, SelectVisibleByPick, SelectVisibleByPickDynamic
    }

    public enum textureMappingType
    {
        Flat,
        Cubic,
        Cylindrical
    }

    public enum regenType
    {
        CompileOnly,
        RegenAndCompile
    }

    public enum cursorType
    {
        UserEyeshot1
    }

    public enum displayType
    {
        Flat,
        HiddenLines,
        Rendered
    }

    public enum rotationType
    {
        Trackball,
        Turntable
    }

    /// <summary>A named layer: entities whose layer is hidden are not shown.</summary>
    public class Layer
    {
        public string Name { get; set; }
        public System.Drawing.Color Color { get; set; } = System.Drawing.Color.Black;
        public bool Visible { get; set; } = true;

        public Layer(string name)
        {
            Name = name;
        }

        public Layer(string name, System.Drawing.Color color) : this(name)
        {
            Color = color;
        }
    }

    /// <summary>A named dash pattern: lengths of dashes (positive) and gaps (negative).</summary>
    public class LineType
    {
        public string Name { get; set; }
        public float[] Pattern { get; set; }

        public LineType(string name, float[] pattern)
        {
            Name = name;
            Pattern = pattern;
        }
    }

    /// <summary>A named group of entities, drawn where block references put it.</summary>
    public class Block
    {
        public string Name { get; set; }
        public Point3D BasePoint { get; set; }
        public EntityList Entities { get; } = new EntityList();

        public Block(string name, Point3D basePoint)
        {
            Name = name;
            BasePoint = basePoint;
        }

        /// <summary>A block whose entities are offset by the given base point coordinates.</summary>
        public Block(string name, double x, double y, double z) : this(name, new Point3D(x, y, z)) { }
    }

    /// <summary>A list of the scene's items.</summary>
    public class EyeshotCollection<T> : List<T>
    {
        public EyeshotCollection() { }
    }

    /// <summary>A list of entities.</summary>
    public class EntityList : EyeshotCollection<Entity>
    {
        public EntityList() { }

        public void Add(Entity entity, System.Drawing.Color color)
        {
            entity.Color = color;
            entity.ColorMethod = colorMethodType.byEntity;
            Add(entity);
        }

        public void Add(Entity entity, string layerName)
        {
            entity.LayerName = layerName;
            Add(entity);
        }

        public void Add(Entity entity, string layerName, System.Drawing.Color color)
        {
            entity.LayerName = layerName;
            Add(entity, color);
        }

        public void Regen()
        {
            foreach (Entity e in this)
                e.Regen();
        }

        public void Scale(double sx, double sy, double sz)
        {
            foreach (Entity e in this)
                e.Scale(sx, sy, sz);
        }
    }

    /// <summary>A collection of items kept in order and found by name.</summary>
    public abstract class EyeshotKeyedCollection<T> : KeyedCollection<string, T> where T : class
    {
        protected EyeshotKeyedCollection() : base(StringComparer.OrdinalIgnoreCase) { }

        /// <summary>The item of that name, or null.</summary>
        public new T this[string key] => key != null && Contains(key) ? base[key] : null;

        public bool TryGetValue(string key, out T value)
        {
            value = this[key];
            return value != null;
        }
    }

    public class BlockKeyedCollection : EyeshotKeyedCollection<Block>
    {
        protected override string GetKeyForItem(Block item) => item.Name;
    }

    public class LayerKeyedCollection : EyeshotKeyedCollection<Layer>
    {
        protected override string GetKeyForItem(Layer item) => item.Name;

        public void Add(string name) => Add(new Layer(name));

        public void Add(string name, System.Drawing.Color color) => Add(new Layer(name, color));
    }

    public class MaterialKeyedCollection : EyeshotKeyedCollection<Material>
    {
        protected override string GetKeyForItem(Material item) => item.Name;

        public void Add(string name, System.Drawing.Bitmap textureImage) => Add(new Material(name, textureImage));
    }

    public class LineTypeKeyedCollection : EyeshotKeyedCollection<LineType>
    {
        protected override string GetKeyForItem(LineType item) => item.Name;

        public void Add(string name, float[] pattern) => Add(new LineType(name, pattern));
    }

    /// <summary>The colour scale shown beside a result plot.</summary>
    public class Legend
    {
        public bool Visible { get; set; }
        public string Title { get; set; } = "";
        public string Subtitle { get; set; } = "";
        public double Min { get; set; }
        public double Max { get; set; } = 1;
        public List<Brush> ColorTable { get; set; } = RedToBlue9;
        public Brush TextColor { get; set; } = Brushes.Black;
        public FontFamily FontFamily { get; set; } = new FontFamily("Segoe UI");
        public System.Drawing.Point Position { get; set; } = new System.Drawing.Point(24, 24);
        public System.Drawing.Size ItemSize { get; set; } = new System.Drawing.Size(10, 20);

        /// <summary>Nine steps from red (top) to blue (bottom); a new list each time.</summary>
        public static List<Brush> RedToBlue9 => new List<Brush>
        {
            Brushes.Red, new SolidColorBrush(Color.FromRgb(255, 128, 0)), Brushes.Yellow,
            new SolidColorBrush(Color.FromRgb(128, 255, 0)), Brushes.Lime, new SolidColorBrush(Color.FromRgb(0, 255, 128)),
            Brushes.Cyan, new SolidColorBrush(Color.FromRgb(0, 128, 255)), Brushes.Blue
        };

        /// <summary>The rectangle the legend takes on the viewport (origin top left).</summary>
        public System.Drawing.Rectangle GetBounds(Viewport viewport) =>
            new System.Drawing.Rectangle(Position.X, Position.Y, ItemSize.Width, ItemSize.Height * ColorTable.Count);
    }

    /// <summary>Where the viewport looks from: an orthographic view of the target, turned by a rotation.</summary>
    public class Camera : ICloneable
    {
        public Point3D Target { get; set; } = new Point3D(0, 0, 0);
        public Quaternion Rotation { get; set; } = new Quaternion();
        /// <summary>Pixels per model unit.</summary>
        public double ZoomFactor { get; set; } = 1;

        /// <summary>The direction the camera looks along.</summary>
        public Vector3D ViewNormal => ToWorld(new Vector3D(0, 0, -1));

        /// <summary>The rotation as a transformation from camera axes to world axes.</summary>
        public Transformation RotationMatrix
        {
            get
            {
                Quaternion q = Rotation;
                double n = Math.Sqrt(q.X * q.X + q.Y * q.Y + q.Z * q.Z);
                if (n == 0)
                    return new Identity();
                return new devDept.Geometry.Rotation(2 * Math.Atan2(n, q.W), new Vector3D(q.X, q.Y, q.Z));
            }
        }

        public Vector3D ToWorld(Vector3D v) => RotationMatrix * v;

        public Vector3D ToCamera(Vector3D v)
        {
            Transformation t = RotationMatrix;
            t.Invert();
            return t * v;
        }

        public object Clone() => new Camera
        {
            Target = new Point3D(Target.X, Target.Y, Target.Z),
            Rotation = (Quaternion)Rotation.Clone(),
            ZoomFactor = ZoomFactor
        };
    }

    /// <summary>One view of the scene.</summary>
    public class Viewport
    {
        public Camera Camera { get; set; } = new Camera();
        public Background Background { get; } = new Background();
        public viewType InitialView { get; set; } = viewType.Trimetric;
        public displayType DisplayMode { get; set; } = displayType.Rendered;
        public ViewportIcon OriginSymbol { get; } = new ViewportIcon();
        public ViewportIcon CoordinateSystemIcon { get; } = new ViewportIcon();
        public ViewCubeIcon ViewCubeIcon { get; } = new ViewCubeIcon();
        public RotateSettings Rotate { get; } = new RotateSettings();
        public List<Legend> Legends { get; } = new List<Legend> { new Legend() };
        public Legend Legend => Legends[0];
        public bool IsCameraAnimating() => false;
    }

    public class DisplayModeSettings
    {
        public bool ShowEdges { get; set; } = true;
    }

    public class DisplayModeSettingsShaded : DisplayModeSettings
    {
        public shadowType ShadowMode { get; set; } = shadowType.None;
    }

    public class DisplayModeSettingsRendered : DisplayModeSettingsShaded
    {
        public bool PlanarReflections { get; set; }
        public bool EnvironmentMapping { get; set; }
    }
}

namespace devDept.Eyeshot.Control
{
    public class Background
    {
        public Brush TopColor { get; set; } = Brushes.White;
        public Brush BottomColor { get; set; } = Brushes.White;
        public backgroundStyleType StyleMode { get; set; } = backgroundStyleType.LinearGradient;
    }

    /// <summary>An icon or symbol the viewport may show.</summary>
    public class ViewportIcon
    {
        public bool Visible { get; set; } = true;
    }

    public class ViewCubeIcon : ViewportIcon
    {
        public char FrontRingLabel { get; set; } = 'S';
        public char BackRingLabel { get; set; } = 'N';
        public char LeftRingLabel { get; set; } = 'W';
        public char RightRingLabel { get; set; } = 'E';

        /// <summary>Whether a screen point falls on the cube (the icon is not drawn here, so none does).</summary>
        public bool Contains(System.Drawing.Point point) => false;
    }

    public class RotateSettings
    {
        public bool ShowCenter { get; set; }
        public rotationType RotationMode { get; set; } = rotationType.Trackball;
    }

    /// <summary>How selected entities are shown.</summary>
    public class SelectionSettings
    {
        public System.Drawing.Color Color { get; set; } = System.Drawing.Color.Yellow;
        public System.Drawing.Color ColorDynamic { get; set; } = System.Drawing.Color.Yellow;
        public System.Drawing.Color HaloInnerColor { get; set; } = System.Drawing.Color.Yellow;
        public System.Drawing.Color HaloOuterColor { get; set; } = System.Drawing.Color.Yellow;
        public int HaloWidthPolygons { get; set; }
        public int HaloWidthWires { get; set; }
    }
}
