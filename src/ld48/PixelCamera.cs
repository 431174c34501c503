/*
 * Each frame, copies the static fadeColor written by Hero into the UI Fade rect and passes the
 * camera position to the Post shader. On every viewport resize, and once at start, both rects are
 * resized and the shader gets the new size.
 */
using Godot;
using ld48;

public class PixelCamera : Camera2D
{
    private Viewport viewport;
    public static Color fadeColor = Colors.Transparent;

    private Vector2 Resolution = Extensions.V2(1024, 768);
    private float scaleFactor = 1;
    private float EPSILON = 0.001f;

    public override void _Ready()
    {
        viewport = GetViewport();
        viewport.Connect("size_changed", this, nameof(ViewportSizeChanged));

        // Both rects are looked up as siblings' children (Over/Post and UI/Fade) and must exist
        // before ViewportSizeChanged runs.
        postShader = GetParent().GetNode("Over").GetNode<ColorRect>("Post");
        fade = GetParent().GetNode("UI").GetNode<ColorRect>("Fade");
        ViewportSizeChanged();
    }

    public override void _Process(float delta)
    {
        base._Process(delta);
        
        fade.Color = fadeColor;

        (postShader.Material as ShaderMaterial).SetShaderParam("cameraPosition", GetCameraPosition());
    }

    private ColorRect postShader;
    private ColorRect fade;

    private void ViewportSizeChanged()
    {
        postShader.RectSize = viewport.Size;
        fade.RectSize = viewport.Size;
        (postShader.Material as ShaderMaterial).SetShaderParam("viewportSize", viewport.Size);
    }
}
