/*
 * Generates and renders a flat ribbon mesh along a list of control points, and treats the first
 * stored point as the arrow head. Points come in through set or add, and the first such call finds
 * or adds a MeshFilter and MeshRenderer. Update then moves the object to the head point and has
 * buildMesh sample Catmull-Rom curves on both sides of the centre line into the shared MeshModel
 * buffer. It turns those samples into local-space vertices, UVs and strip triangles, then empties
 * the buffer. The ArrowModel supplies the width, sampling step, blend size, head length and
 * material, and must be assigned before the first set or add.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Arrow : MonoBehaviour
{
    // PROCEDURAL MESH ALGO
    Vector3 up = Vector3.forward;
    // END PROCEDURAL MESH ALGO

    private const string PROP_SHADER_PERCENT = "_PerCent";
    private const string ARROW_MESH_NAME = "ArrowMesh";
    private const float UV_FACTOR_HEAD = 0.25f;

    public bool drawDebug = false;

    protected ArrowModel pModel { get; set; } = null;
    /// <summary>
    /// Scratch buffer that buildMesh appends to and update empties at its end. It is created once
    /// in initComponents.
    /// </summary>
    protected MeshModel pMeshModel { get; set; } = null;
    protected MeshFilter pMeshFilter { get; set; } = null;
    protected MeshRenderer pMeshRenderer { get; set; } = null;
    /// <summary>
    /// Lazily set to this object's own transform in update. It is moved to the head point and used
    /// to convert the mesh vertices to local space.
    /// </summary>
    protected Transform pCenter { get; set; } = null;

    /// <summary>
    /// Stored head first. Set reverses its input and add inserts at the front, so index 0 is the
    /// head and the last index is the tail.
    /// </summary>
    protected List<Vector3> pControlPointsList { get; set; } = null;
    /// <summary>
    /// Reused across updates. Update clears and refills it instead of allocating a new Mesh each
    /// time.
    /// </summary>
    private Mesh pArrowMesh = null;

    public ArrowModel model
    {
        get{ return pModel; }
        set{ pModel = value; }
    }

    public Color color
    {
        // Without a model or material, the getter returns default, a colour with all components
        // zero, and the setter does nothing.
        get{ return ( model != null && model.material != null ) ? model.material.color : default; }
        set
        {
            if( model != null && model.material != null )
            {
                model.material.color = value;
            }
        }
    }

    public float perCent
    {
        set
        {
            // Ignored until initComponents has found or added the renderer, which happens on the
            // first set or add.
            if( pMeshRenderer == null )
            {
                return;
            }

            // Feeds the shader float named by PROP_SHADER_PERCENT. ArrowTest ramps this value from
            // 0 to 1.
            pMeshRenderer.material.SetFloat( PROP_SHADER_PERCENT, value );
        }
    }

    /// <summary>
    /// Makes the point the new head: reversing, appending and reversing again gives the same order
    /// as inserting at index 0. The mesh is not rebuilt here, so call update afterwards.
    /// </summary>
    public void add( Vector3 point )
    {
        if( pControlPointsList == null )
        {
            pControlPointsList = new List<Vector3>();
    
            // First point only: this sets up the mesh components and dereferences model, so model
            // must already be assigned.
            initComponents();
        }

        pControlPointsList.Reverse();
        pControlPointsList.Add( point );
        pControlPointsList.Reverse();
    }

    /// <summary>
    /// Moves the head in x and y only, keeps its z, then rebuilds the mesh. It does nothing when
    /// there are no points.
    /// </summary>
    public void setHeadPos( Vector3 position )
    {
        if( ListUtil.isNullOrEmpty( pControlPointsList ) )
        {
            return;
        }

        pControlPointsList[ 0 ] = new Vector3( position.x, 
                                               position.y,
                                               pControlPointsList[ 0 ].z );
        update();
    }

    /// <summary>
    /// Replaces all points with a copy of pointList and reverses them, so the last point given
    /// becomes the head. For input A, B, C the stored order is C, B, A. The mesh is rebuilt right
    /// away.
    /// </summary>
    public void set( List<Vector3> pointList )
    {
        if( pControlPointsList == null )
        {
            pControlPointsList = new List<Vector3>( pointList );

            initComponents();
        }
        else
        {
            pControlPointsList.Clear();
            pControlPointsList.AddRange( pointList );
        }
        pControlPointsList.Reverse();
        update();
    }

    public int count
    {
        get{ return ( !ListUtil.isNullOrEmpty( pControlPointsList ) ) ? pControlPointsList.Count : 0; }
    }

    /// <summary>
    /// Returns the zero vector for an empty list or any out-of-range index, instead of throwing.
    /// </summary>
    public Vector3 getAt( int index )
    {
        if( count == 0 || index >= count || index < 0 )
        {
            return Vector3.zero;
        }

        return pControlPointsList[ index ];
    }

    public void update()
    {   
        // With no points the whole object is hidden instead of building an empty mesh. A later
        // call that has points reactivates it.
        if( pControlPointsList == null || pControlPointsList.Count < 1 )
        {
            gameObject.SetActive( false );
            return;
        }
        gameObject.SetActive( true );

        if( pCenter == null )
        {
            pCenter = gameObject.transform;
        }
        // Placing the object at the head point means the vertices below end up stored relative to
        // the head.
        pCenter.transform.position = pControlPointsList[ 0 ];

        if( pArrowMesh == null )
        {
            pArrowMesh = new Mesh();
        }
        Mesh mesh = pArrowMesh;
        // Clearing drops the old triangle indices, so a shorter vertex array can be assigned
        // without old indices pointing past its end.
        mesh.Clear();
        mesh.name = ARROW_MESH_NAME;
        pMeshFilter.mesh = mesh;
        // Fills pMeshModel with world-space vertex pairs and their matching UVs.
        buildMesh();
        
        int pointCount = pMeshModel.array_vertices.Count;
        // Set vertices and uv for mesh from mesh model
        for( int i1 = 0; i1 < pMeshModel.array_vertices.Count; i1++ )
        {
            // MeshFilter vertices are read in the object's local space, so each world-space sample
            // is converted relative to pCenter, which now sits at the head.
            pMeshModel.array_vertices[ i1 ] = pCenter.InverseTransformPoint( pMeshModel.array_vertices[ i1 ] );
        }

        pMeshFilter.mesh.vertices = pMeshModel.array_vertices.ToArray();
        // This channel carries the head-versus-body coordinate computed in buildMesh.
        pMeshFilter.mesh.uv = pMeshModel.array_uv.ToArray();

        // Fake the texture for the shader with the texture2 use as body of the arrow
        List<Vector2> fakeUv = new List<Vector2>( pMeshModel.array_vertices.Count );
        float bodyFactor =  pMeshModel.array_vertices.Count * 0.5f;
                
        // Gives one uv2 entry per vertex: u is 0 for the first vertex and 1 for the second vertex
        // of each side pair, matching the pairing from buildMesh.
        for( int i2 = 0; i2 < pMeshModel.array_vertices.Count; i2 += 2 )
        {
            fakeUv.Add( new Vector2( 0f, 1f - ( i2 * bodyFactor ) ) );
            fakeUv.Add( new Vector2( 1f, 1f - ( i2 * bodyFactor ) ) );
        }
        pMeshFilter.mesh.uv2 = fakeUv.ToArray();

        // Set triangle for each vertex, from mesh model
        for( int i3 = 0; i3 < pointCount - 2; i3 += 2 )
        {
            // Each step joins vertex pair (i3, i3+1) to the next pair (i3+2, i3+3) with two
            // triangles. With 6 vertices the loop runs for i3 = 0 and 2, giving (2,0,1), (2,1,3),
            // (4,2,3) and (4,3,5). Fewer than 4 vertices yields no triangles.
            pMeshModel.array_triangles.Add( i3 + 2 );
            pMeshModel.array_triangles.Add( i3 + 0 );
            pMeshModel.array_triangles.Add( i3 + 1 );

            pMeshModel.array_triangles.Add( i3 + 2 );
            pMeshModel.array_triangles.Add( i3 + 1 );
            pMeshModel.array_triangles.Add( i3 + 3 );
        }  
        pMeshFilter.mesh.triangles = pMeshModel.array_triangles.ToArray();
        
        // Make normal and bounds calculate out
        pMeshFilter.mesh.RecalculateNormals();
        // Bounds must follow the new vertices, otherwise culling would use the old extent.
        pMeshFilter.mesh.RecalculateBounds();
        // clear temp values
        fakeUv.Clear();
        // Emptying the buffer is required because buildMesh only appends. Without it, each update
        // would stack the previous samples and triangles onto the new ones.
        pMeshModel.array_triangles.Clear();
        pMeshModel.array_vertices.Clear();
        pMeshModel.array_uv.Clear();
    }

    /// <summary>
    /// Has no effect until initComponents has created the renderer.
    /// </summary>
    public void setMaterial( Material m )
    {
        if( pMeshRenderer != null )
        {
            pMeshRenderer.material = m;
        }
    }

    public void destroy()
    {
        // Removes this object together with its mesh components and any children. Unity carries
        // out the destruction after the current frame's update.
        GameObject.Destroy( gameObject );
    }
    
    // PROCEDURAL MESH ALGO
    private void buildMesh()
    {
        // Approximate distance travelled from the head. It grows by model.precision per sample
        // across all segments and decides where the head texture ends.
        float lastLenght = 0f;

        // One pass per segment between point i and point i+1. A single point gives no segments and
        // therefore no vertices.
        for(int i = 0; i < pControlPointsList.Count - 1; i++)
        {
            int currentPosition = i;

            Vector3 forward1 = (pControlPointsList[ClampListPos(currentPosition + 1)] - pControlPointsList[ClampListPos(currentPosition)]);
            float forward1Magnitude = forward1.magnitude;

            // Parameter step chosen so samples fall about model.precision world units apart. For
            // example, precision 0.1 on a segment of length 2 gives 0.05, which is 20 sample
            // pairs. A zero-length segment makes the step infinite, so only j = 0 is sampled.
            float moveIncrement = model.precision / forward1Magnitude;

            // Perpendicular to the segment within the plane whose normal is up (the z axis),
            // scaled to model.width. The edges sit at +left and -left, so the strip is twice the
            // width across.
            Vector3 left1 = model.width * Vector3.Cross(forward1.normalized, up);
            Vector3 forward2 = (pControlPointsList[ClampListPos(currentPosition + 2)] - pControlPointsList[ClampListPos(currentPosition + 1)]);
            Vector3 left2 = model.width * Vector3.Cross(forward2.normalized, up);

            // Direction of the previous segment. The first segment has none, so it reuses its own
            // direction.
            Vector3 forward0 = (i == 0) ? forward1 : (pControlPointsList[ClampListPos(currentPosition + 0)] - pControlPointsList[ClampListPos(currentPosition - 1)]);
            Vector3 left0 = model.width * Vector3.Cross(forward0.normalized, up);

            Vector3 left;

            // Samples j from 0 up to but not including 1, so a segment's end point is only reached
            // as j = 0 of the next segment.
            for(float j = 0f; j < 1f; j += moveIncrement)
            {
                // Within the first transitionSize of the segment, the offset blends from the
                // previous segment's perpendicular to this one's, which softens the kink at the
                // node. With transitionSize 0.3, j = 0.15 lies halfway between left0 and left1.
                if(j < model.transitionSize)
                {
                    left = Vector3.Lerp(left0, left1, j / model.transitionSize);
                }
                else if(j > 1f - model.transitionSize)
                {
                    left = Vector3.Lerp(left1, left2, 1f - (j / model.transitionSize));
                }
                else
                {
                    left = left1;
                }

                // Both edges use the same four clamped neighbours shifted by +left or -left. Each
                // curve passes through point i at j = 0 and through point i+1 at j = 1, and
                // clamping repeats the end points at either end of the list.
                Vector3 pos1 = ReturnCatmullRom(j, 
                                                this.pControlPointsList[ClampListPos(currentPosition - 1)] + left, 
                                                this.pControlPointsList[ClampListPos(currentPosition)] + left, 
                                                this.pControlPointsList[ClampListPos(currentPosition + 1)] + left, 
                                                this.pControlPointsList[ClampListPos(currentPosition + 2)] + left);
                
                Vector3 pos2 = ReturnCatmullRom(j, 
                                                this.pControlPointsList[ClampListPos(currentPosition - 1)] - left, 
                                                this.pControlPointsList[ClampListPos(currentPosition)] - left, 
                                                this.pControlPointsList[ClampListPos(currentPosition + 1)] - left, 
                                                this.pControlPointsList[ClampListPos(currentPosition + 2)] - left);

                Vector3 v1 = pos1;
                Vector3 v2 = pos2;

                // Vertices go in as pairs, the +left edge first and the -left edge second. The
                // triangle and uv2 loops in update depend on this order.
                pMeshModel.array_vertices.Add( v1 );
                pMeshModel.array_vertices.Add( v2 );

                // Inside the head length, v falls from 1 at the head towards 0.5: head_size 1 and
                // lastLenght 0.25 give map(0.75, 0, 1, 0.5, 1) = 0.875. Past the head, v restarts
                // at 0.1 on each segment and rises towards 0.5; for example, j = 0.5 gives 0.3.
                float offset = ( lastLenght > model.head_size ) ? map( j, 0f, 1f, .1f, 0.5f ) 
                                         : map( model.head_size - lastLenght, 0f, model.head_size, 0.5f, 1f );

                pMeshModel.array_uv.Add( new Vector2( 0f, offset ) );
                pMeshModel.array_uv.Add( new Vector2( 1f, offset ) );

                lastLenght += model.precision;
            }
        }
    }
    // END PROCEDURAL MESH ALGO

    void OnDrawGizmos() 
    {
        if( !drawDebug )
        {
            return;
        }
        
        // Repeats buildMesh's sampling without touching the mesh, so the edge samples can be
        // inspected in the Scene view. Control points are drawn as spheres and each sample pair as
        // two small spheres joined by a line. Any change to the sampling in buildMesh needs the
        // same change here for the gizmos to match.
        Gizmos.color = Color.blue;
        // Points display
        for(int i = 0; i < pControlPointsList.Count; i++)
        {
            Gizmos.DrawSphere(pControlPointsList[i], 0.1f);
        }
        float value = 0f;

        for( int i = 0; i < pControlPointsList.Count - 1; i++ )
        {
            int currentPosition = i;

            Vector3 forward1 = ( pControlPointsList[ ClampListPos( currentPosition + 1 ) ] - pControlPointsList[ ClampListPos( currentPosition ) ] );
            float forward1Magnitude = forward1.magnitude;

            float moveIncrement = model.precision / forward1Magnitude;

            Vector3 left1 = model.width * Vector3.Cross( forward1.normalized, up );
            Vector3 forward2 = ( pControlPointsList[ ClampListPos( currentPosition + 2 ) ] - pControlPointsList[ ClampListPos( currentPosition + 1 ) ] );
            Vector3 left2 = model.width * Vector3.Cross( forward2.normalized, up );

            Vector3 forward0 = ( i == 0 ) ? forward1 : ( pControlPointsList[ ClampListPos( currentPosition + 0 ) ] - pControlPointsList[ ClampListPos( currentPosition - 1 ) ] );
            Vector3 left0 = model.width * Vector3.Cross( forward0.normalized, up );

            Vector3 left;

            for( float j = 0f; j < 1f; j += moveIncrement )
            {
                if( j < model.transitionSize )
                {
                    left = Vector3.Lerp( left0, left1, j / model.transitionSize );
                }
                else if( j > 1f - model.transitionSize )
                {
                    left = Vector3.Lerp( left1, left2, 1f - ( j / model.transitionSize ) );
                }
                else
                {
                    left = left1;
                }

                Vector3 pos1 = ReturnCatmullRom(j, 
                                                this.pControlPointsList[ ClampListPos( currentPosition - 1 ) ] + left, 
                                                this.pControlPointsList[ ClampListPos( currentPosition ) ] + left, 
                                                this.pControlPointsList[ ClampListPos( currentPosition + 1 ) ] + left, 
                                                this.pControlPointsList[ ClampListPos( currentPosition + 2 ) ] + left );
                
                Vector3 pos2 = ReturnCatmullRom( j, 
                                                 this.pControlPointsList[ ClampListPos( currentPosition - 1 ) ] - left, 
                                                 this.pControlPointsList[ ClampListPos( currentPosition ) ] - left, 
                                                 this.pControlPointsList[ ClampListPos( currentPosition + 1 ) ] - left, 
                                                 this.pControlPointsList[ ClampListPos( currentPosition + 2 ) ] - left);

                Vector3 v1 = pos1;
                Vector3 v2 = pos2;
            
                Gizmos.color = Color.blue;
                Gizmos.DrawSphere( v1, 0.05f );
                Gizmos.DrawSphere( v2, 0.05f );
                Gizmos.DrawLine( v1, v2 );

                value += moveIncrement;
            }
        }
    }

    // PROCEDURAL MESH ALGO
    private Vector3 ReturnCatmullRom(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
    {
        // Uniform Catmull-Rom polynomial in t: it returns p1 at t = 0 and p2 at t = 1. The
        // tangents are (p2 - p0)/2 at p1 and (p3 - p1)/2 at p2.
        Vector3 a1 = 0.5f * (2f * p1);
        Vector3 a2 = 0.5f * (p2 - p0);
        Vector3 a3 = 0.5f * (2f * p0 - 5f * p1 + 4f * p2 - p3);
        Vector3 a4 = 0.5f * (-p0 + 3f * p1 - 3f * p2 + p3);
        
        return a1 + a2 * t + a3 * t * t + a4 * t * t * t;
    }

    private MeshModel CreateSplineSection(Vector3 start, Vector3 end, float width)
    {
        // Builds a separate MeshModel by stepping i by model.precision from 0 to below 1. With the
        // end points repeated, v1 runs from the left offset to the right offset at start, and v2
        // does the same at end.
        MeshModel model = new MeshModel();
        Vector3 forward = (end - start);
        Vector3 left = width * Vector3.Cross(forward.normalized, up);

        Vector3 startLeft = start + left;
        Vector3 startRight = start - left;
        Vector3 endLeft = end + left;
        Vector3 endRight = end - left;    

        for(float i = 0; i < 1; i += this.model.precision)
        {
            //Create the catmull-rom positions that will be used to create each mesh section
            Vector3 v1 = ReturnCatmullRom(i, startLeft, startLeft, startRight, startRight); 
            Vector3 v2 = ReturnCatmullRom(i, endLeft, endLeft, endRight, endRight); 

            model.array_vertices.Add(new Vector3(v1.x, v1.y, v1.z));
            model.array_vertices.Add(new Vector3(v2.x, v2.y, v2.z));    
        }

        return model;
    }
  
    private void CreateCatmullRomSpline(int pos, float width)
    {       
        Vector3 p0 = this.pControlPointsList[ClampListPos(pos - 1)];
        // Only the neighbours are clamped; pos itself is used directly, so it must already be a
        // valid index.
        Vector3 p1 = this.pControlPointsList[pos];
        Vector3 p2 = this.pControlPointsList[ClampListPos(pos + 1)];
        Vector3 p3 = this.pControlPointsList[ClampListPos(pos + 2)];
    
        CreateSplineSection(p1, p2, width);
    }

    private float map(float input, float minI, float maxI, float minO, float maxO) 
    {
        // With minI = 0, as in every call in buildMesh, this scales input / maxI into [minO,
        // maxO]. For example, map(0.5, 0, 1, 0.1, 0.5) = 0.3.
        return (((input - minI) / maxI - minI) * (maxO - minO) + minO);
    }
    // END PROCEDURAL MESH ALGO

    private int ClampListPos(int pos)
    {
        // Clamps an index into 0..Count-1, so neighbour lookups at the ends repeat the first or
        // last point. With 3 points, -1 maps to 0 and 4 maps to 2. A null or empty list yields 0.
        if( ListUtil.isNullOrEmpty( pControlPointsList ) )
        {
            return 0;
        }
        
        if(pos < 0)
        {
            pos = 0;
        }

        if(pos > pControlPointsList.Count - 1)
        {
            pos = pControlPointsList.Count - 1;
        }

        return pos;
    }

    protected void initComponents()
    {
        // Reuses a MeshFilter or MeshRenderer already on the object and adds one only when it is
        // missing. A newly added renderer has shadow casting and receiving turned off.
        if( pMeshFilter == null )
        {
            pMeshFilter = gameObject.GetComponent<MeshFilter>();   
        }
        if( pMeshFilter == null )
        {
            pMeshFilter = gameObject.AddComponent<MeshFilter>();   
        }
        if( pMeshRenderer == null )
        {
            pMeshRenderer = gameObject.GetComponent<MeshRenderer>();
        }
        if( pMeshRenderer == null )
        {
            pMeshRenderer = gameObject.AddComponent<MeshRenderer>();
            pMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            pMeshRenderer.receiveShadows = false;
        }

        // Dereferences model, so model must be assigned before the first set or add.
        setMaterial( model.material );
        if( pMeshModel == null )
        {
            pMeshModel = new MeshModel();
        }
    }
}
