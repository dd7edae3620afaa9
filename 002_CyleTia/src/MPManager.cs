/*
 * Builds both an Arch from the old simulation points and a timed line from the new ones, using the
 * same width, colorer and mesh size. isOldSim decides which of the two is updated each frame and
 * which mesh the public field exposes. The inactive one stays at its last state.
 */
using UnityEngine;

public class MPManager
{
    private bool isOldSim;
    private Arch mpArch;
    private TimedMultiDataPointLine mpLine;
    public Mesh mesh;

    private MPManager(Vector3[] oldSimPoints, Vector3[] newSimPoints, float width, LineColorer color, int meshSize, bool useOldSim = true, bool useSpline = false)
    {
        isOldSim = useOldSim;
        mpArch = Arch.makeArch(oldSimPoints, width, color, meshSize);
        mpLine = TimedMultiDataPointLine.makeTimedMultiDataPointLine(newSimPoints, width, color, meshSize, useSpline);
        if (isOldSim)
        {
            mesh = mpArch.mesh;
        }
        else
        {
            mesh = mpLine.mesh;
        }
    }

    public static MPManager makeMPManager(Vector3[] oldSimPoints, Vector3[] newSimPoints, float width, LineColorer color, int meshSize, bool oldSim, bool useSpline)
    {
        return new MPManager(oldSimPoints, newSimPoints, width, color, meshSize, oldSim, useSpline);
    }

    public void Update()
    {
        if (isOldSim)
        {
            mpArch.Update();
        }
        else
        {
            mpLine.Update();
        }
    }

    public Arch MPArch
    {
        get { return mpArch; }
        // The mesh field is not repointed here; it keeps the previous arch's mesh until IsOldSim
        // is set again.
        set { mpArch = value; }
    }

    public TimedMultiDataPointLine MPLine
    {
        get { return mpLine; }
        set { mpLine = value; }
    }

    public bool IsOldSim
    {
        get { return isOldSim; }
        set { 
            isOldSim = value; 
            // Switching modes swaps the exposed mesh to the chosen object's mesh.
            if (isOldSim)
            {
                mesh = mpArch.mesh;
            }
            else
            {
                mesh = mpLine.mesh;
            }
        }
    }
}
