/*
 * A serializable list of 2D points with a bounding rectangle, either computed from the points or
 * given by the caller.
 */
using UnityEngine;

[System.Serializable]
public class SVGPath
{
    public Vector2[] points;
    public Rect bounds;

    public SVGPath()
    {
    }

    public SVGPath(Vector2[] points)
    {
        this.points = points;
        RecalculateBounds();
    }

    public SVGPath(Vector2[] points, Rect bounds)
    {
        this.points = points;
        // The bounds are taken as given and are not checked against the points.
        this.bounds = bounds;
    }

    public int pointCount
    {
        get
        {
            if (points == null)
            {
                return 0;
            }
            return points.Length;
        }
    }

    public void RecalculateBounds() {
        if(points == null || points.Length == 0) {
            bounds = new Rect(0,0,0,0);
            return;
        }
        float minX=float.MaxValue,maxX=float.MinValue,minY=float.MaxValue,maxY=float.MinValue;
        int i, length = points.Length;
        for(i=0;i<length;i++) {
            if(points[i].x<minX) {
                minX=points[i].x;
            }
            if(points[i].x>maxX) {
                maxX=points[i].x;
            }
            if(points[i].y<minY) {
                minY=points[i].y;
            }
            if(points[i].y>maxY) {
                maxY=points[i].y;
            }
        }
        // y holds the maximum, so the rect is anchored at its top edge; for example, (0,0) and
        // (2,3) give x 0, y 3, width 2 and height 3.
        bounds=new Rect(minX,maxY,maxX-minX,maxY-minY);
    }
}
