/*
 * Builds a random cave that runs downward, once at startup. A centre path of 200 points wanders
 * downward and is tessellated into a polyline. Each tessellated point is offset left and right by
 * half of a varying width to make two wall edges. Each edge list is closed with two far-out
 * corners and given to both a collision polygon and a drawn polygon, so the walls that block the
 * hero match the walls that are shown.
 */
using System.Collections.Generic;
using System.Linq;
using Godot;
using ld48;

public class Cave : StaticBody2D
{
    private Curve2D path = new Curve2D();
    private List<Vector2> centers = new List<Vector2>();

    private Vector2[] pathPoints;

    private PackedScene rockScene;

    public override void _Ready()
    {
        base._Ready();

        rockScene = ResourceLoader.Load<PackedScene>("res://scene/RockA.tscn");

        List<Vector2> lefts = new List<Vector2>();
        List<Vector2> rights = new List<Vector2>();

        Vector2 center = Extensions.V2(0, 0);
        Vector2 step = Extensions.V2(0, 10);

        float w = 300;

        for (int x = 0; x < 200; x++)
        {
            centers.Add(center);
            path.AddPoint(center);

            center += step * 10;
            // The random change to the step is bounded so the step drifts back into range. With
            // step.x at 0 the change lies in [-25, 25], and at 25 it lies only in [-30, 0]. With
            // step.y at 10 it lies in [0, 10], and at 20 in [-10, 0], so every step keeps heading
            // down.
            step += Extensions.V2(
                Random.RandFloat(
                    Extensions.Clamp(-(step.x + 25), -30, 0),
                    Extensions.Clamp(-(step.x - 25), 0, 30)
                ),
                Random.RandFloat(
                    Extensions.Clamp(-(step.y - 10), -25, 0),
                    Extensions.Clamp(-(step.y - 20), 0, 25)
                )
            );
        }

        // Every point that Tessellate returns becomes one left wall vertex and one right wall
        // vertex.
        pathPoints = path.Tessellate(2, 16);
        // These start inverted so the first point's edges replace them; they feed the far-out
        // closing corners.
        float minX = 100f;
        float maxX = -100f;

        int j = 0;
        List<Rock> rocks = new List<Rock>();
        foreach (Vector2 point in pathPoints)
        {
            j += 1;
            Vector2 left = point - Extensions.V2(w / 2, 0);
            Vector2 right = point + Extensions.V2(w / 2, 0);

            lefts.Add(left);
            rights.Add(right);
            minX = Mathf.Min(left.x, minX);
            maxX = Mathf.Max(right.x, maxX);

            // The width stays within 300 to 800: at 300 the change lies in [0, 80], at 350 in
            // [-50, 80], and at 750 in [-80, 50].
            w += Random.RandFloat(
                Extensions.Clamp(-(w - 300), -80, 0),
                Extensions.Clamp(-(w - 800), 0, 80)
            );

            if (Random.Probability(0.3f) && j > 2)
            {
            }

            if (Random.Probability(0.3f) && j > 2)
            {
            }
        }

        float last = pathPoints.Last().y;

        // Two corners 2000 units beyond the widest edge, at the last point's depth and at y 0,
        // close each wall into a solid polygon.
        lefts.Add(Extensions.V2(minX - 2000, last));
        lefts.Add(Extensions.V2(minX - 2000, 0));
        rights.Add(Extensions.V2(maxX + 2000, last));
        rights.Add(Extensions.V2(maxX + 2000, 0));

        Vector2[] lpoly = lefts.ToArray();
        GetNode<CollisionPolygon2D>("LeftWall").Polygon = lpoly;
        GetNode<Polygon2D>("LeftDraw").Polygon = lpoly;
        Vector2[] rpoly = rights.ToArray();
        GetNode<CollisionPolygon2D>("RightWall").Polygon = rpoly;
        GetNode<Polygon2D>("RightDraw").Polygon = rpoly;
    }
}
