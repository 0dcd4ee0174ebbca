// Stands in for the devDept Eyeshot graphics layer. It is a renderer, so it is not rebuilt: the render context keeps its state (colour, line size, stipple, model-view stack) and draws nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

namespace devDept.Graphics
{
    public enum orientationType
    {
        UpAxisY,
        UpAxisZ
    }

    public enum textureFilteringFunctionType
    {
        Linear
    }

    public enum depthStencilStateType
    {
        Default,
        DepthStencilNone,
        DepthTestOff
    }

    public enum shadowType
    {
        None,
        Realistic
    }

    public enum shaderType
    {
        Gradient1DH,
        DepthPeeling
    }

    public enum backgroundStyleType
    {
        Solid,
        LinearGradient
    }

    /// <summary>A texture on the graphics card; here it keeps its colours.</summary>
    public class TextureBase : IDisposable
    {
        public Color[] Colors { get; }
        public bool IsDisposed { get; private set; }

        public TextureBase(Color[] colors)
        {
            Colors = colors;
        }

        public void Dispose() => IsDisposed = true;
    }

    /// <summary>The parameters the shaders read while an entity is drawn.</summary>
    public class ShaderParameters
    {
        public bool Texture1D { get; set; }
        public bool Lighting { get; set; } = true;
    }

    /// <summary>A material: name, colours and texture images.</summary>
    public class Material
    {
        public string Name { get; set; }
        public Bitmap TextureImage { get; set; }
        public Bitmap AlphaMapImage { get; set; }
        public TextureBase Texture { get; private set; }

        public Material(string name, Bitmap textureImage)
        {
            Name = name;
            TextureImage = textureImage;
        }

        /// <summary>Makes the texture from the image on the given context.</summary>
        public void LoadTexture(RenderContextBase context)
        {
            Texture?.Dispose();
            Texture = context.CreateTexture(TextureImage);
        }
    }

    /// <summary>The drawing context of a viewport. Keeps the state the program sets; draws nothing.</summary>
    public class RenderContextBase
    {
        private readonly Stack<Transformation> modelViews = new Stack<Transformation>();

        public Color CurrentWireColor { get; private set; } = Color.Black;
        public float LineSize { get; private set; } = 1;
        public bool LineStipple { get; private set; }
        public int StippleFactor { get; private set; }
        public ushort StipplePattern { get; private set; }
        public depthStencilStateType DepthStencilState { get; private set; }
        public Transformation ModelView { get; private set; } = new Identity();
        public TextureBase CurrentTexture { get; private set; }
        public shaderType CurrentShader { get; private set; }

        public void SetColorWireframe(Color color, bool drawVertices = true) => CurrentWireColor = color;

        public void SetLineSize(float size, bool smooth = false, bool always = false) => LineSize = size;

        public void EnableLineStipple(bool enable) => LineStipple = enable;

        public void SetLineStipple(int factor, ushort pattern, object camera)
        {
            StippleFactor = factor;
            StipplePattern = pattern;
        }

        public void SetState(depthStencilStateType state) => DepthStencilState = state;

        public void SetShader(shaderType shader, object parameters = null, bool selected = false) => CurrentShader = shader;

        public void SetTexture(TextureBase texture) => CurrentTexture = texture;

        public void CloseTexture(bool mipmaps) => CurrentTexture = null;

        public TextureBase CreateTexture1D(Color[] colors, textureFilteringFunctionType minFilter, textureFilteringFunctionType magFilter, bool clamp = false, bool mipmaps = false) =>
            new TextureBase((Color[])colors.Clone());

        public TextureBase CreateTexture(Bitmap image) => new TextureBase(new Color[0]);

        public void PushModelView() => modelViews.Push((Transformation)ModelView.Clone());

        public void PopModelView() => ModelView = modelViews.Pop();

        public void MultMatrixModelView(Transformation t) => ModelView = ModelView * t;

        public void DrawLine(Point3D start, Point3D end, Point2D textureCoordinates = null) { }

        public void DrawLines(IList<Point3D> points) { }

        /// <summary>Lines with a texture coordinate per vertex.</summary>
        public void DrawLines(IList<Point3D> points, float[] textureCoordinates) { }

        public void DrawLineLoop(IList<Point3D> points) { }

        public void DrawQuad(RectangleF rectangle) { }

        public void EndDrawBufferedLines() { }
    }

    public static class RenderContextUtility
    {
        /// <summary>A WPF point in whole pixels, as the viewport's mouse positions are given.</summary>
        public static System.Drawing.Point ConvertPoint(System.Windows.Point p) =>
            new System.Drawing.Point((int)Math.Round(p.X), (int)Math.Round(p.Y));

        public static Color ConvertColor(System.Windows.Media.Brush brush) =>
            brush is System.Windows.Media.SolidColorBrush s ? Color.FromArgb(s.Color.A, s.Color.R, s.Color.G, s.Color.B) : Color.Black;
    }
}

namespace devDept.Graphics
{
    /// <summary>A rectangle on the screen, in pixels.</summary>
    public struct Rectangle
    {
    }
}
