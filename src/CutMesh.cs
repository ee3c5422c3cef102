/*
 * Splits a mesh with a world-space plane and builds a new Mesh holding only the part on the
 * plane's positive side, plus a flat cap over the cut. GetPositiveHalf and GetNegativeHalf run the
 * same fixed sequence (ResetVariables, GetMeshInfo, Cut, UpdateNewMesh) over fields of one lazily
 * created shared instance; the negative half comes from flipping the plane. Cut remaps kept
 * vertices to compact indices and hands straddling triangles to CutTriangle, which records
 * crossing points and emits the kept sub-triangles. UpdateNewMesh then assembles vertices, UVs and
 * a cap fan. CheckCut separately tests, in screen space, whether a plane's crossings stay inside a
 * rectangle.
 */
using UnityEngine;
using System.Collections;

public class CutMesh
{
	Transform transform;
	Mesh mesh;
	Plane plane;

	Vector3[]	vertices;
	Vector2[]	uv;
	int[]		triangles;
	
	/// <summary>
	/// Flat list of output triangle indices, three per triangle; cut pieces are appended in
	/// CutTriangle and cap triangles in UpdateNewMesh.
	/// </summary>
	private ArrayList	newTriangles = new ArrayList();
	private Vector3[]	newVertices;
	private Vector2[]	newUV;

	/// <summary>
	/// Highest compact index given to a kept vertex; -1 means none is kept, so kept vertices occupy
	/// output slots 0..maxIndex.
	/// </summary>
	int				maxIndex = -1;
	/// <summary>
	/// Maps an original vertex number to its output slot, or -1 for a vertex on the negative side.
	/// </summary>
	int[]			index;
	
	/// <summary>
	/// Keyed by the triangle-list position of an edge's start corner; holds k so that maxIndex + k
	/// is the output slot of that edge's crossing point.
	/// </summary>
	int[]			indexIntersection;
	/// <summary>
	/// Count of the last crossing copy added; each crossing adds two copies, so it steps 1, 3, 5
	/// and ends at twice the point count minus one.
	/// </summary>
	int				maxIndexIntersection = -1;
	/// <summary>
	/// Boxed floats, three per copy; intersectionUV holds two per copy in the same order.
	/// </summary>
	ArrayList		intersectionVertices = new ArrayList();
	ArrayList		intersectionUV = new ArrayList();

	Mesh			meshPositiveHalf;
	
	/// <summary>
	/// Set by CheckIntersectionPointOutside; it stays true only when no tested edge straddles the
	/// plane.
	/// </summary>
	bool			bAllVerticesSameSide;

	static CutMesh cutMesh;

	CutMesh(){}
	
	static CutMesh()
	{}
	
	/// <summary>
	/// Lazily creates the one shared instance; every call returns the same object, so its fields
	/// are overwritten by each cut.
	/// </summary>
	public static CutMesh Instance() 
	{
		if( cutMesh != null )
		{
			return cutMesh;
		}
		cutMesh = new CutMesh();
		return cutMesh;
	}

	void ResetVariables()
	{
		newTriangles.Clear();
		intersectionVertices.Clear();
		intersectionUV.Clear();

		maxIndex = -1;
		maxIndexIntersection = -1;

		// A fresh Mesh is made on each run, so a mesh returned by an earlier call is not reused by
		// the next.
		meshPositiveHalf = new Mesh();
	}
	
	void GetMeshInfo()
	{
		vertices		= mesh.vertices;
		uv				= mesh.uv;
		triangles		= mesh.triangles;

		index			= new int[ triangles.Length ];
		indexIntersection = new int[ triangles.Length ];
		
		// Both arrays start filled with -1, which means no slot has been assigned.
		for( int i = 0; i < index.Length; i++ )
		{
			index[i] = -1;
			indexIntersection[i] = -1;
		}

		// Bakes scale, rotation and position into each vertex in that order, so the plane tests
		// and the output mesh both work in world coordinates.
		for( int i = 0; i < vertices.Length; i++ )
		{
			vertices[i].Scale( transform.localScale );
			vertices[i]  = transform.rotation * vertices[i];
			vertices[i] += transform.position;
		}
	}
	
	void Cut()
	{
		int i;
		// This first pass hands out compact output slots to positive-side vertices in the order
		// they first appear in the triangle list. For example, triangles starting 3,0,5 with
		// vertices 3 and 5 kept give index[3]=0 and index[5]=1.
		for( i = 0; i < triangles.Length / 3; i++ )
		{
			int i0 = i * 3 + 0;
			int i2 = i * 3 + 2;

			for( int j = i0; j <= i2; j++ )
			{
				if( plane.GetSide( vertices[triangles[j]] ) == true )
				{
					if( index[triangles[j]] == -1 )
					{
						maxIndex++;
						index[triangles[j]] = maxIndex;
					}
				}
			}
		}
		
		// This second pass relies on the slots above being final: triangles lying wholly on one
		// side are kept or dropped, and mixed ones are split.
		for( i = 0; i < triangles.Length / 3; i++ )
		{
			int i0 = i * 3 + 0;
			int i1 = i * 3 + 1;
			int i2 = i * 3 + 2;
			
			if( plane.GetSide( vertices[triangles[i0]] ) == plane.GetSide( vertices[triangles[i1]] ) && 
			    plane.GetSide( vertices[triangles[i0]] ) == plane.GetSide( vertices[triangles[i2]] ) )
			{
				AddTriangleSameSide( i0, i1, i2 );
			}
			else
			{
				CutTriangle( i0, i1, i2 );
			}
		}
	}
	
	void AddTriangleSameSide( int i0, int i1, int i2 )
	{
		i0 = triangles[i0];
		i1 = triangles[i1];
		i2 = triangles[i2];
		
		// All three corners share one side here, so testing one corner decides whether the
		// triangle is kept with its remapped indices.
		if( plane.GetSide( vertices[i0] ) == true )
		{
			newTriangles.Add( index[i0] );
			newTriangles.Add( index[i1] );
			newTriangles.Add( index[i2] );
		}
	}
	
	/// <summary>
	/// Splits one triangle whose corners lie on both sides, given the triangle's three positions in
	/// the triangle list. It finds where edges 0→1, 1→2 and 2→0 meet the plane and registers those
	/// points as new vertices. It then appends the positive-side piece: one triangle when the lone
	/// corner is positive, or two when the lone corner is negative and the remaining quad must be
	/// split.
	/// </summary>
	void CutTriangle( int i0, int i1, int i2 )
	{
		int[] i =
		{
			triangles[i0],
			triangles[i1],
			triangles[i2]
		};
	
		Vector3[] intersectionPoint = new Vector3[2];
		Vector2[] intersectionPointUV = new Vector2[2];
		// Shadows the field of the same name and holds the edge number (0, 1 or 2) of each
		// crossing; this.index below still means the vertex remapping.
		int[] index			= new int[ 2 ];
		// True when the crossing lies exactly at the edge's end corner rather than inside the
		// edge.
		bool[] normalFlag	= new bool[ 2 ];

		int counter = 0;

		for( int j = 0; j < 3; j++ )
		{
			int k = j + 1;
			if( k == 3 )
			{
				k = 0;
			}

			// The ray starts at corner j and points at corner k; Raycast's distance along it
			// locates the crossing.
			Ray ray = new Ray(
				vertices[i[j]],
				vertices[i[k]] - vertices[i[j]]
			);

			float rayLengthFromPlane;

			if( plane.Raycast( ray, out rayLengthFromPlane ) == false )
			{
				continue;
			}

			Vector3 point = ray.GetPoint( rayLengthFromPlane );

			Vector3 wholeLine	= vertices[i[k]] - vertices[i[j]];
			Vector3 part		= point - vertices[i[j]];
			
			// The fraction along the edge: 0 at corner j, 1 at corner k. For example, 0.25 gives
			// UV = 0.75*uv[j] + 0.25*uv[k].
			float rate = Mathf.Sqrt( part.sqrMagnitude / wholeLine.sqrMagnitude );
			
			// A rate above 1 means the plane meets the line beyond corner k, so that edge adds no
			// crossing.
			if( rate < 1f )
			{
				intersectionPoint[counter]				= point;
				intersectionPointUV[counter]			= ( 1.0f - rate ) * uv[i[j]] + rate * uv[i[k]];
				index[counter]							= j;
				normalFlag[counter]						= false;
				counter++;
			}
			else if( rate == 1f )
			{
				intersectionPoint[counter]				= vertices[i[k]];
				intersectionPointUV[counter]			= uv[i[k]];
				index[counter]							= j;
				normalFlag[counter]						= true;
				counter++;
			}

			// Edges are scanned in ascending order, so index[0] < index[1] whenever two crossings
			// are found.
			if( counter == 2 )
			{
				break;
			}
		}
		
		// With fewer than two crossings no piece is built, and the triangle is left out of the
		// output.
		if( counter != 2 )
		{
			return;
		}

		// check1 and check2 are the edges that follow each crossing edge. The corner shared by
		// both crossing edges is the lone corner: it is corner index[0] when index[0] == check2
		// (edges 0 and 2), and corner index[1] when check1 == index[1] (edges 0,1 or 1,2).
		int check2 = index[1] + 1;

		if( check2 == 3 )
		{
			check2 = 0;
		}

		int check1 = index[0] + 1;
		
		if( check1 == 3 )
		{
			check1 = 0;
		}
		
		// Chooses the order in which the two crossings are stored; that order fixes the winding of
		// the cap triangle that UpdateNewMesh builds from this pair.
		if( ( index[0] == check2 && plane.GetSide( vertices[i[index[0]]]) == true ) || 
		    ( check1 == index[1] && plane.GetSide( vertices[i[index[1]]]) == false ) )
		{
			for( int m = 0; m < 2; m++ )
			{
				int indexIntersectionPointIndex = -1;
			
				if( index[m] == 0 )
				{
					indexIntersectionPointIndex = i0;
				}
				else if( index[m] == 1 )
				{
					indexIntersectionPointIndex = i1;
				}
				else if( index[m] == 2 )
				{
					indexIntersectionPointIndex = i2;
				}
				
				// Each crossing is stored twice at the same position: first with the interpolated
				// UV for the side triangles, then with zero UV for the cap. For the first
				// crossing, maxIndexIntersection becomes 1 and its copies go to slots maxIndex+1
				// and maxIndex+2, so maxIndex + k lands on the UV-carrying copy.
				if( indexIntersection[indexIntersectionPointIndex] == -1 )
				{
					maxIndexIntersection += 2;
					intersectionVertices.Add( intersectionPoint[m].x );
					intersectionVertices.Add( intersectionPoint[m].y );
					intersectionVertices.Add( intersectionPoint[m].z );
					
					intersectionUV.Add( intersectionPointUV[m].x );
					intersectionUV.Add( intersectionPointUV[m].y );
					
					intersectionVertices.Add( intersectionPoint[m].x );
					intersectionVertices.Add( intersectionPoint[m].y );
					intersectionVertices.Add( intersectionPoint[m].z );
					
					intersectionUV.Add( 0f );
					intersectionUV.Add( 0f );
					
					indexIntersection[indexIntersectionPointIndex] = maxIndexIntersection;
				}
			}
		}
		else
		{
			// Same registration as above, with the two crossings taken in reverse order.
			for( int n = 1; n >= 0; n-- )
			{
				int indexIntersectionPointIndex = -1;
			
				if( index[n] == 0 )
				{
					indexIntersectionPointIndex = i0;
				}
				else if( index[n] == 1 )
				{
					indexIntersectionPointIndex = i1;
				}
				else if( index[n] == 2 )
				{
					indexIntersectionPointIndex = i2;
				}
				
				if( indexIntersection[indexIntersectionPointIndex] == -1 )
				{
					maxIndexIntersection += 2;
					intersectionVertices.Add( intersectionPoint[n].x );
					intersectionVertices.Add( intersectionPoint[n].y );
					intersectionVertices.Add( intersectionPoint[n].z );
					
					intersectionUV.Add( intersectionPointUV[n].x );
					intersectionUV.Add( intersectionPointUV[n].y );
					
					intersectionVertices.Add( intersectionPoint[n].x );
					intersectionVertices.Add( intersectionPoint[n].y );
					intersectionVertices.Add( intersectionPoint[n].z );
					
					intersectionUV.Add( 0f );
					intersectionUV.Add( 0f );
					
					indexIntersection[indexIntersectionPointIndex] = maxIndexIntersection;
				}
			}
		}
		
		// Here the lone corner is index[0], and corners check1 and index[1] are the other two.
		if( index[0] == check2 )
		{
			// The lone corner is kept, so one triangle is built from it and the two crossings in
			// the same direction as the original corners.
			if( plane.GetSide(vertices[i[index[0]]]) == true )
			{
				newTriangles.Add( this.index[i[index[0]]] );
				
				for( int m = 0; m < 2; m++ )
				{
					int indexIntersectionPointIndex = -1;
					
					if( index[m] == 0 )
					{
						indexIntersectionPointIndex = i0;
					}
					else if( index[m] == 1 )
					{
						indexIntersectionPointIndex = i1;
					}
					else if( index[m] == 2 )
					{
						indexIntersectionPointIndex = i2;
					}
					
					newTriangles.Add( maxIndex + indexIntersection[indexIntersectionPointIndex] );
				}
			}
			else if( normalFlag[0] == false && normalFlag[1] == false )
			{
				Debug.Log( "a" );
				int indexIntersectionPointIndex = -1;
				
				if( index[0] == 0 )
				{
					indexIntersectionPointIndex = i0;
				}
				else if( index[0] == 1 )
				{
					indexIntersectionPointIndex = i1;
				}
				else if( index[0] == 2 )
				{
					indexIntersectionPointIndex = i2;
				}
				newTriangles.Add( maxIndex + indexIntersection[indexIntersectionPointIndex] );
				
				newTriangles.Add( this.index[i[check1]] );
				newTriangles.Add( this.index[i[index[1]]] );
				
				indexIntersectionPointIndex = -1;
				
				if( index[0] == 0 )
				{
					indexIntersectionPointIndex = i0;
				}
				else if( index[0] == 1 )
				{
					indexIntersectionPointIndex = i1;
				}
				else if( index[0] == 2 )
				{
					indexIntersectionPointIndex = i2;
				}
				newTriangles.Add( maxIndex + indexIntersection[indexIntersectionPointIndex] );
				
				newTriangles.Add( this.index[i[index[1]]] );
				
				indexIntersectionPointIndex = -1;
				
				if( index[1] == 0 )
				{
					indexIntersectionPointIndex = i0;
				}
				else if( index[1] == 1 )
				{
					indexIntersectionPointIndex = i1;
				}
				else if( index[1] == 2 )
				{
					indexIntersectionPointIndex = i2;
				}
				newTriangles.Add( maxIndex + indexIntersection[indexIntersectionPointIndex] );
			}
			else if( normalFlag[0] == true )
			{
				Debug.Log( "b" );
				newTriangles.Add( this.index[i[check1]] );	
				newTriangles.Add( this.index[i[index[1]]] );	
				
				int indexIntersectionPointIndex = -1;
				
				if( index[1] == 0 )
				{
					indexIntersectionPointIndex = i0;
				}
				else if( index[1] == 1 )
				{
					indexIntersectionPointIndex = i1;
				}
				else if( index[1] == 2 )
				{
					indexIntersectionPointIndex = i2;
				}
				newTriangles.Add( maxIndex + indexIntersection[indexIntersectionPointIndex] );
			}
		}
		else if( check1 == index[1] )
		{
			// The lone corner is kept, and crossing 1 is listed before crossing 0 so the new
			// triangle runs in the same direction as the original corners.
			if( plane.GetSide(vertices[i[index[1]]]) == true )
			{
				newTriangles.Add( this.index[i[index[1]]] );
				
				for( int m = 1; m >= 0; m-- )
				{
					int indexIntersectionPointIndex = -1;
					
					if( index[m] == 0 )
					{
						indexIntersectionPointIndex = i0;
					}
					else if( index[m] == 1 )
					{
						indexIntersectionPointIndex = i1;
					}
					else if( index[m] == 2 )
					{
						indexIntersectionPointIndex = i2;
					}
					
					newTriangles.Add( maxIndex + indexIntersection[indexIntersectionPointIndex] );
				}
			}
			else if( normalFlag[0] == false && normalFlag[1] == false )
			{
				Debug.Log( "c" );
				int indexIntersectionPointIndex = -1;

				if( index[0] == 0 )
				{
					indexIntersectionPointIndex = i0;
				}
				else if( index[0] == 1 )
				{
					indexIntersectionPointIndex = i1;
				}
				else if( index[0] == 2 )
				{
					indexIntersectionPointIndex = i2;
				}
				newTriangles.Add( maxIndex + indexIntersection[indexIntersectionPointIndex] );
				
				indexIntersectionPointIndex = -1;
				
				if( index[1] == 0 )
				{
					indexIntersectionPointIndex = i0;
				}
				else if( index[1] == 1 )
				{
					indexIntersectionPointIndex = i1;
				}
				else if( index[1] == 2 )
				{
					indexIntersectionPointIndex = i2;
				}
				newTriangles.Add( maxIndex + indexIntersection[indexIntersectionPointIndex] );
				
				newTriangles.Add( this.index[i[check2]] );
				
				indexIntersectionPointIndex = -1;

				if( index[0] == 0 )
				{
					indexIntersectionPointIndex = i0;
				}
				else if( index[0] == 1 )
				{
					indexIntersectionPointIndex = i1;
				}
				else if( index[0] == 2 )
				{
					indexIntersectionPointIndex = i2;
				}
				newTriangles.Add( maxIndex + indexIntersection[indexIntersectionPointIndex] );
				
				newTriangles.Add( this.index[i[check2]] );
				newTriangles.Add( this.index[i[index[0]]] );
			}
			else if( normalFlag[1] == true )
			{
				Debug.Log( "d" );
				int indexIntersectionPointIndex = -1;
				
				if( index[0] == 0 )
				{
					indexIntersectionPointIndex = i0;
				}
				else if( index[0] == 1 )
				{
					indexIntersectionPointIndex = i1;
				}
				else if( index[0] == 2 )
				{
					indexIntersectionPointIndex = i2;
				}
				newTriangles.Add( maxIndex + indexIntersection[indexIntersectionPointIndex] );
				
				newTriangles.Add( this.index[i[check2]] );	
				newTriangles.Add( this.index[i[index[0]]] );
			}
		}
	}

	/// <summary>
	/// Lays out the output arrays: kept vertices in slots 0..maxIndex, then every crossing copy,
	/// then one centre vertex for the cap. For example, maxIndex 5 and maxIndexIntersection 7 give
	/// 5+7+3 = 15 slots, which is 6 kept vertices, 8 copies and 1 centre.
	/// </summary>
	void UpdateNewMesh()
	{
		if( maxIndexIntersection >= 0 )
		{
			newVertices				= new Vector3[maxIndex + maxIndexIntersection + 3];
			newUV					= new Vector2[maxIndex + maxIndexIntersection + 3];
		}
		else
		{
			// With no crossings only the kept vertices remain, and the mesh is empty when maxIndex
			// is -1.
			newVertices				= new Vector3[maxIndex + 1];
			newUV					= new Vector2[maxIndex + 1];
		}
		

		// Copies each kept vertex's world position and UV into its compact slot.
		for( int i = 0; i < index.Length; i++ )
		{
			if( index[i] != -1 )
			{
				newVertices[index[i]]	= vertices[i];
				newUV[index[i]]			= uv[i];
			}
		}
		
		if( maxIndexIntersection >= 0 )
		{
			Vector3 f = new Vector3( 0.0f, 0.0f, 0.0f );
			// Copy i lives at floats 3i..3i+2 of intersectionVertices and 2i..2i+1 of
			// intersectionUV, and goes to slot maxIndex + i + 1.
			for( int i = 0; i <= maxIndexIntersection; i++ )
			{
				int i0 = i * 3 + 0;
				int i1 = i * 3 + 1;
				int i2 = i * 3 + 2;
				
				Vector3 position	= new Vector3( ( float ) intersectionVertices[i0], ( float )intersectionVertices[i1], ( float )intersectionVertices[i2] );
				newVertices[maxIndex + i + 1] = position;
				
				i0 = i * 2 + 0;
				i1 = i * 2 + 1;
				
				Vector2 uvpos		= new Vector2( ( float ) intersectionUV[i0], ( float )intersectionUV[i1] );
				newUV[maxIndex + i + 1] = uvpos;
				
				// Even copies are the first of each pair, so each crossing point is summed once.
				if( i % 2 == 0 )
				{
					f += position;
				}
			}
			
			// Count/6 is the number of crossing points (six floats per point across its two
			// copies), which makes f their centroid; two cut triangles give 24 floats and
			// therefore 4 points.
			f /= ( intersectionVertices.Count / 6 );
			
			newVertices[newVertices.Length - 1] = f;
			
			// Count/12 is the number of cut triangles. For each one, a cap triangle joins the
			// centre to the zero-UV copies at offsets 3 and 1 of that triangle's four-copy block.
			for( int i = 0; i < intersectionVertices.Count / 12; i++ )
			{
				newTriangles.Add( newVertices.Length - 1 );
				
				newTriangles.Add( maxIndex + 1 + 4 * i + 3 );
				newTriangles.Add( maxIndex + 1 + 4 * i + 1 );
			}
		}

		int[] newTrianglesArray = new int[newTriangles.Count];
		
		for( int i = 0; i < newTriangles.Count; i++ )
		{
			newTrianglesArray[i] = ( int ) newTriangles[i];
		}

		// Vertices are assigned before triangles because Unity rejects triangle indices beyond the
		// current vertex count; the positions stay in world space as baked in GetMeshInfo.
		meshPositiveHalf.Clear();
		meshPositiveHalf.vertices = newVertices;
		meshPositiveHalf.uv = newUV;
		meshPositiveHalf.triangles  = newTrianglesArray;
		meshPositiveHalf.RecalculateBounds();
		meshPositiveHalf.RecalculateNormals();
	}

	/// <summary>
	/// Stores the target and the plane in shared fields, then runs the four steps in this order,
	/// since each step reads what the previous one wrote.
	/// </summary>
	public Mesh GetPositiveHalf( GameObject go, Plane p )
	{
		transform = go.transform;
		mesh = go.GetComponent<MeshFilter>().mesh;

		plane = p;

		ResetVariables();
		GetMeshInfo();

		Cut();
		UpdateNewMesh();

		return meshPositiveHalf;
	}

	/// <summary>
	/// Plane is a struct, so flipping its normal and distance affects only this call; the flipped
	/// plane makes the former negative side count as positive.
	/// </summary>
	public Mesh GetNegativeHalf( GameObject go, Plane p )
	{
		p.normal = -p.normal;
		p.distance = -p.distance;

		transform = go.transform;
		mesh = go.GetComponent<MeshFilter>().mesh;
		plane = p;
		
		ResetVariables();
		GetMeshInfo();
		
		Cut();
		UpdateNewMesh();
		
		return meshPositiveHalf;
	}

	/// <summary>
	/// Returns true only if the plane crosses the mesh and no checked edge crossing falls outside
	/// the screen box spanned by p1 and p2. It reads go's mesh and transform directly and
	/// overwrites the shared vertices, triangles and plane fields.
	/// </summary>
	public bool CheckCut( GameObject go, Plane p, Vector3 p1, Vector3 p2 )
	{
		mesh = go.GetComponent<MeshFilter>().mesh;
		vertices = mesh.vertices;
		triangles = mesh.triangles;

		plane = p;

		for( int i = 0; i < vertices.Length; i++ )
		{
			vertices[i].Scale( go.transform.localScale );
			vertices[i]  = go.transform.rotation * vertices[i];
			vertices[i] += go.transform.position;
		}

		bAllVerticesSameSide = true;

		bool bCut = true;

		for( int i = 0; i < triangles.Length / 3; i++ )
		{
			int i0 = i * 3 + 0;
			int i1 = i * 3 + 1;
			int i2 = i * 3 + 2;
		
			// The || stops at the first edge that reports an outside crossing, and the loop then
			// ends, so later triangles are not checked.
			if( CheckIntersectionPointOutside( i0, i1, p1, p2 ) == true ||
				CheckIntersectionPointOutside( i0, i2, p1, p2 ) == true ||
				CheckIntersectionPointOutside( i1, i2, p1, p2 ) == true  )
			{
				bCut = false;
			
				Debug.Log( "bCut = false" );
				break;
			}
		}

		// No edge straddled the plane, so there is nothing to cut.
		if( bAllVerticesSameSide == true )
		{
			return false;
		}

		return bCut;
	}
	
	/// <summary>
	/// True only for an edge whose ends lie on opposite sides and whose crossing, projected by
	/// Camera.main to screen coordinates, falls outside the p1–p2 box, so p1 and p2 must be screen
	/// positions. It also clears bAllVerticesSameSide.
	/// </summary>
	protected bool CheckIntersectionPointOutside( int i1, int i2, Vector3 p1, Vector3 p2 )
	{
		if( plane.GetSide( vertices[triangles[i1]] ) == plane.GetSide( vertices[triangles[i2]] ) )
		{
			return false;
		}

		bAllVerticesSameSide = false;

		Ray ray = new Ray(
			vertices[triangles[i1]],
			vertices[triangles[i2]] - vertices[triangles[i1]]
			);

		float rayLengthFromPlane;

		if( plane.Raycast( ray, out rayLengthFromPlane ) == false )
		{
			return false;
		}
		
		Vector3 point = ray.GetPoint( rayLengthFromPlane );
		
		Vector3 wholeLine	= vertices[triangles[i2]] - vertices[triangles[i1]];
		Vector3 part		= point - vertices[triangles[i1]];
		
		float rate = Mathf.Sqrt( part.sqrMagnitude / wholeLine.sqrMagnitude );

		// Crossings at or beyond the far corner are not tested and count as inside.
		if( rate < 1f )
		{
			point = Camera.main.WorldToScreenPoint( point );
			
			float blineXMin = ( p1.x < p2.x ) ? p1.x : p2.x;
			float blineXMax = ( p1.x < p2.x ) ? p2.x : p1.x;
			float blineYMin = ( p1.y < p2.y ) ? p1.y : p2.y;
			float blineYMax = ( p1.y < p2.y ) ? p2.y : p1.y;
			
			// Widens the box by 0.001 on each side, so a crossing within that distance of the
			// border still counts as inside, e.g. on a perfectly vertical stroke where the box has
			// zero width.
			blineXMin -= 0.001f;
			blineXMax += 0.001f;
			blineYMin -= 0.001f;
			blineYMax += 0.001f;
			
			if( point.x < blineXMin || point.x > blineXMax || point.y < blineYMin || point.y > blineYMax )
			{
				return true;
			}
		}
		
		return false;
	}
}
