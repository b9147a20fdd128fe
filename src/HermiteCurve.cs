/// <summary>
/// Builds a Catmull-Rom style cubic Hermite spline through added control points and measures its
/// length. Each control point is a Vector4 whose w component caches the length of the segment
/// starting at that point. computeCurveLength fills those lengths when asked, and
/// findIndexOfWorkingSubCurve walks them to turn a fraction of the whole length into a fractional
/// segment index. Adding or clearing points resets the initialized flag, so cached lengths must be
/// recomputed before lookups mean anything. End tangents come from mirrored phantom points kept in
/// mExt1 and mExt2.
/// </summary>
public class HermiteCurve
{
    private bool initialized;
    private float mCurveLength;

    private HermiteCurve mParent;

    private UnityEngine.Vector4 mExt1;
    private UnityEngine.Vector4 mExt2;

    private System.Collections.Generic.List<UnityEngine.Vector4> mControlPoints = new System.Collections.Generic.List<UnityEngine.Vector4>();

    public HermiteCurve()
    {
    }

    public void addControlPoint(float x, float y, float z)
    {
        // w starts at zero and is only filled with a segment length by computeCurveLength when it
        // is asked to update distances.
        mControlPoints.Add(new UnityEngine.Vector4(
            x,
            y,
            z,
            0.0f));
        initialized = false;
    }
    public void clearControlPoints()
    {
        this.mControlPoints.Clear();
        this.mCurveLength = 0;
        initialized = false;
    }
    public float getCurveLength()
    {
        return this.mCurveLength;
    }
    public void setParent(HermiteCurve p_parent)
    {
        this.mParent = p_parent;
    }
    private int getControlPointCount()
    {
        return this.mControlPoints.Count;
    }
    private UnityEngine.Vector4 getControlPoint(int i)
    {
        return this.mControlPoints[i];
    }
    public float computeCurveLength(float p_width, float p_height)
    {
        return this.computeCurveLength(p_width, p_height, false);
    }
    private void initialize()
    {
        // With fewer than two points there is nothing to measure, so the flag stays false and no
        // lengths are cached.
        if (initialized || this.getControlPointCount() < 2) return;

        // A 100 by 100 size makes both scale factors 1, so the cached lengths are in the control
        // points' own units.
        this.mCurveLength = this.computeCurveLength(100, 100, true);
        initialized = true;
    }
    private float findIndexOfWorkingSubCurve(float p_dt)
    {
        // p_dt is a fraction of the total length; for example, 0.6 of a total of 5 gives a
        // distance of 3.
        float distance = p_dt * this.mCurveLength;

        float passed = 0.0f;
        int subCurveIndex = -1;
        for (int i = 0, ilen = this.getControlPointCount() - 1; i < ilen; i++)
        {
            float length = this.getControlPoint(i).w;
            // Both bounds are inclusive, so a distance lying exactly on a segment boundary picks
            // the earlier segment.
            if (passed <= distance && passed + length >= distance)
            {
                subCurveIndex = i;
                break;
            }
            passed += length;
        }

        if (subCurveIndex != -1)
        {
            // Adds the fraction covered inside the found segment. With lengths 2 and 3 and
            // distance 3, segment 0 is passed, segment 1 matches with 1 of its 3 used, and the
            // result is 1.333.
            return subCurveIndex + ((distance - passed) / this.getControlPoint(subCurveIndex).w);
        }

        // Reached when the distance exceeds the summed lengths, as for p_dt above 1.
        return -1;
    }

    /**
     * Computes the distance between control points.
     * p_width and p_height are used to convert normalized control points to screen-space coordinates.
     * Then, the distance of each leg is computed in screen-space coordinates, so we get a pretty accurate estimation of the curve length.
     */
    private float computeCurveLength(float p_width, float p_height, bool p_updateDistancesAtControlPoints)
    {
        // Cached lengths are not overwritten once initialized, and fewer than two points yields
        // zero.
        if ((p_updateDistancesAtControlPoints && initialized) || this.getControlPointCount() < 2) return 0;

        if (p_updateDistancesAtControlPoints)
        {
            // w is zeroed first so stale cached lengths are not carried into mExt1 and mExt2,
            // which are computed next.
            for (int i = 0; i < this.mControlPoints.Count; i++)
            {
                UnityEngine.Vector4 v = this.mControlPoints[i];
                this.mControlPoints[i] = new UnityEngine.Vector4(v.x, v.y, v.z, 0);
            }
        }

        // Phantom points mirror the second point through the first, and the second-last through
        // the last. For example, points (0,0) and (1,0) give mExt1 = (-1,0), so the end tangents
        // continue the first and last legs.
        this.mExt1 = this.getControlPoint(0) * 2 - this.getControlPoint(1);
        this.mExt2 = this.getControlPoint(this.getControlPointCount() - 1) * 2 - this.getControlPoint(this.getControlPointCount() - 2);

        float totalDistance = 0;

        // Control points are treated as percentages of the given size, so dividing by 100 gives
        // the factor to screen space.
        float w = p_width / 100.0f;
        float h = p_height / 100.0f;

        for (int i = 0, ilen = this.getControlPointCount() - 1; i < ilen; i++)
        {
            UnityEngine.Vector4 p0;
            UnityEngine.Vector4 p1;
            UnityEngine.Vector4 p2;
            UnityEngine.Vector4 p3;

            // Chooses neighbours p0 and p3 for the segment from p1 to p2. A phantom point replaces
            // any real neighbour that would fall off either end, so with only two points the
            // single segment uses both phantoms.
            if (i == 0)
            {
                if (this.getControlPointCount() == 2)
                {
                    p0 = this.mExt1;
                    p3 = this.mExt2;
                }
                else
                {
                    p0 = this.mExt1;
                    p3 = this.getControlPoint(2);
                }
            }
            else if (i == (ilen - 1))
            {
                p0 = this.getControlPoint(i - 1);
                p3 = this.mExt2;
            }
            else
            {
                p0 = this.getControlPoint(i - 1);
                p3 = this.getControlPoint(i + 2);
            }

            p1 = this.getControlPoint(i);
            p2 = this.getControlPoint(i + 1);

            float distance = 0.0f;
            float dt = 0.0f;
            // Scaling by zero in z and w restricts the measured distances to the x-y plane and
            // keeps the lengths cached in w out of them.
            UnityEngine.Vector4 previousPoint = UnityEngine.Vector4.Scale(mControlPoints[i], new UnityEngine.Vector4(w, h, 0, 0));

            // Ten straight chords at t = 0.1 through 1.0 approximate the arc, which slightly
            // underestimates curved segments.
            for (int j = 0; j < 10; j++)
            {
                dt += 0.1f;
                UnityEngine.Vector4 currentPoint = UnityEngine.Vector4.Scale(this.evaluateSubCurve(dt, p0, p1, p2, p3), new UnityEngine.Vector4(w, h, 0, 0));
                distance += UnityEngine.Vector4.Distance(currentPoint, previousPoint);
                previousPoint = currentPoint;
            }
            if (p_updateDistancesAtControlPoints)
            {
                UnityEngine.Vector4 v = this.mControlPoints[i];
                this.mControlPoints[i] = new UnityEngine.Vector4(v.x, v.y, v.z, distance);
            }
            totalDistance += distance;
        }

        return totalDistance;
    }

    private UnityEngine.Vector4 evaluateSubCurve(float p_dt, UnityEngine.Vector4 p_p0, UnityEngine.Vector4 p_p1, UnityEngine.Vector4 p_p2, UnityEngine.Vector4 p_p3)
    {
        UnityEngine.Vector4 position = new UnityEngine.Vector4(0, 0, 0, 0);
        // Each tangent is half the vector between the neighbours, the Catmull-Rom choice, so
        // adjacent segments join smoothly at p1 and p2.
        UnityEngine.Vector4 m0 = (p_p2 - p_p0) * 0.5f;
        UnityEngine.Vector4 m1 = (p_p3 - p_p1) * 0.5f;

        float t = p_dt;
        float t2 = t * t;
        float t3 = t * t2;

        // Hermite basis: c3 weights p1 and c0 weights p2, so t = 0 returns p1 and t = 1 returns
        // p2, while c2 and c1 weight the two tangents.
        float c3 = 2.0f * t3 - 3.0f * t2 + 1.0f;
        float c2 = t3 - 2.0f * t2 + t;
        float c1 = t3 - t2;
        float c0 = -2.0f * t3 + 3.0f * t2;

        position = p_p1 * c3 + m0 * c2 + m1 * c1 + p_p2 * c0;
        return position;
    }
}
