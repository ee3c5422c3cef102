/*
 * Runs one level: it orbits and pans the main camera around a pivot, turns a left-mouse drag into
 * a cutting plane, and splits each tagged object the plane crosses into two new physics bodies.
 * Update handles input each frame in the order left mouse, rotation, middle mouse, while OnGUI
 * draws the menu buttons and handles the scroll wheel. A cut runs Cut first, which stores the two
 * halves in goHalfFront and goHalfBack, then the joint checks, which read those fields to move the
 * source object's joints onto one half. FixedUpdate slowly drains this level's remaining score in
 * ScoreManager.
 */
using UnityEngine;
using System.Collections;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Number of fixed steps between score decrements; see FixedUpdate.
    /// </summary>
    protected const int FRAME_STEP = 30;
    /// <summary>
    /// Orbit radius: the camera sits this far from Target, and the scroll wheel changes it.
    /// </summary>
    public float Distance = 10.0f;
    protected Transform Target;
    /// <summary>
    /// Camera pitch in degrees, fed with y to Quaternion.Euler; both change only when a rotate drag
    /// ends.
    /// </summary>
    protected float x;
    protected float y;

    /// <summary>
    /// Halves from the latest Cut; the joint checks read these, so they must run after Cut on the
    /// same source object.
    /// </summary>
    protected GameObject goHalfFront;
    protected GameObject goHalfBack;

    protected Vector3 pDown;
    protected Vector3 pUp;
    protected Vector3 pDownRotation;
    protected Vector3 pDownMiddle;
    /// <summary>
    /// Target position when the middle-drag began; panning offsets from this rather than adding up
    /// per-frame moves.
    /// </summary>
    protected Vector3 orgPan;

    protected GUIText TextRemainingCuts;
    protected GUIText TextRemainingScore;
    protected GUIText TextTotalScore;
    protected GUIText TextLevel;

    /// <summary>
    /// Halves created by a cut and left asleep; Update wakes them at the start of the next frame
    /// and empties the list.
    /// </summary>
    protected ArrayList sleepList = new ArrayList();
    protected ArrayList orgCutMe = new ArrayList();

    protected LineRenderer Line;

    /// <summary>
    /// Only one drag mode runs at a time: each input method returns early while the other flag is
    /// set.
    /// </summary>
    protected bool isCutting = false;
    protected bool isRotating = false;

    protected int count = 0;

    /// <summary>
    /// Strokes that may still cut; a stroke that hits nothing doesn't use one, and at zero cutting
    /// stops.
    /// </summary>
    public int remainingCuts = 1;

    protected int frameStep = FRAME_STEP;

    /// <summary>
    /// Called once per "String" object destroyed by a cut; empty here so a subclass can override
    /// it.
    /// </summary>
    protected virtual void OnDestroySpring()
    {
    }

    void Awake()
    {
    }

    /// <summary>
    /// Scenes 0 to 2 are not levels, so scene 5 gives level 2 and scene 1 gives -1.
    /// </summary>
    public int GetLevel()
    {
        if (Application.loadedLevel >= 3)
        {
            return Application.loadedLevel - 3;
        }

        return -1;
    }
    
    void Start()
    {
        // Camera orbit pivot, found by name; panning moves it.
        Target = GameObject.Find("SceneCenter").transform;

        Line = GameObject.Find("Line").GetComponent<LineRenderer>();

        // Add CutMe ORG
        GameObject[] objects = GameObject.FindGameObjectsWithTag("CutMe ORG");
        // Density 1 makes each body's mass follow from its collider volume, matching the halves
        // Cut creates.
        foreach(GameObject go in objects)
        {
            if(go.rigidbody != null)
            {
                go.rigidbody.SetDensity(1);
            }
            orgCutMe.Add(go);
        }
        
        // Set Target density
        GameObject target = GameObject.Find("Target");
        target.rigidbody.SetDensity(1);

        // Hide Line
        Line.enabled = false;
        
        // Places the camera from the starting x, y and Distance.
        UpdateCamera();

        // Loads scene 2 on top of this one when no SoundManager object exists yet.
        if (GameObject.Find("SoundManager") == null)
        {
            Application.LoadLevelAdditive(2);
        }
    }

    /// <summary>
    /// Puts the camera Distance units back along the rotation's forward axis from Target, facing
    /// it; with x = y = 0 and Distance 10 it sits at Target + (0, 0, -10) looking along +z.
    /// </summary>
    void UpdateCamera()
    {
        Transform camera = Camera.main.transform;

        Quaternion rotation = Quaternion.Euler(x, y, 0);
        Vector3 position = rotation * new Vector3(0.0f, 0.0f, -Distance) + this.Target.position;

        camera.rotation = rotation;
        camera.position = position;
    }

    void HideProgressBar()
    {
        ProgressBar progressBar = GameObject.Find("ProgressBar").GetComponent<ProgressBar>();
        progressBar.Hide();
    }

    /// <summary>
    /// Menu loads scene 0, Levels scene 1 and Reset reloads the current scene, each hiding the
    /// progress bar first; the toggles write static flags that SoundManager reads every frame.
    /// </summary>
    void OnGUI()
    {
        if (GUILayout.Button("Menu"))
        {
            HideProgressBar();
            Application.LoadLevel(0);
        }

        if (GUILayout.Button("Levels"))
        {
            HideProgressBar();
            Application.LoadLevel(1);
        }

        if (GUILayout.Button("Reset"))
        {
            HideProgressBar();
            Application.LoadLevel(Application.loadedLevel);
        }

        SoundManager.bSFX = GUILayout.Toggle(SoundManager.bSFX, "SFX");
        SoundManager.bMusic = GUILayout.Toggle(SoundManager.bMusic, "Music");

        // The scroll wheel is read here because Event.current is only set while OnGUI runs.
        ProcessScrollWheel();
    }

    /// <summary>
    /// Builds two new rigid bodies from the pieces of go on either side of p, copying its render
    /// and physics materials; tagged "CutMe", they can be cut again by later strokes.
    /// </summary>
    void Cut(GameObject go, Plane p)
    {
        //Cut positive part
        goHalfFront = new GameObject();
        goHalfFront.tag = "CutMe";
        goHalfFront.AddComponent<MeshFilter>();
        goHalfFront.AddComponent<MeshRenderer>();
        goHalfFront.AddComponent<MeshCollider>();
        goHalfFront.AddComponent<Rigidbody>();
        goHalfFront.GetComponent<MeshRenderer>().material = go.renderer.material;
        // A Rigidbody needs a convex MeshCollider to collide.
        goHalfFront.GetComponent<MeshCollider>().convex = true;
        goHalfFront.GetComponent<Rigidbody>().useGravity = true;
        goHalfFront.GetComponent<MeshFilter>().mesh = CutMesh.Instance().GetPositiveHalf(go, p);
        goHalfFront.GetComponent<MeshCollider>().sharedMesh = goHalfFront.GetComponent<MeshFilter>().mesh;
        goHalfFront.collider.material = go.collider.material;
        
        // Density is only applied when this side received vertices; an empty half keeps the
        // default mass.
        if(goHalfFront.GetComponent<MeshFilter>().mesh.vertexCount != 0)
        {
            goHalfFront.rigidbody.SetDensity(1);
        }
        goHalfFront.rigidbody.mass = goHalfFront.rigidbody.mass; //fix for Unity 3.5
        // Both halves start asleep and are woken through sleepList on the next Update.
        goHalfFront.rigidbody.Sleep();
        
        //Cut negative part        
        goHalfBack = new GameObject();
        goHalfBack.tag = "CutMe";
        goHalfBack.AddComponent<MeshFilter>();
        goHalfBack.AddComponent<MeshRenderer>();
        goHalfBack.AddComponent<MeshCollider>();
        goHalfBack.AddComponent<Rigidbody>();
        goHalfBack.GetComponent<MeshRenderer>().material = go.renderer.material;
        goHalfBack.GetComponent<MeshCollider>().convex = true;
        goHalfBack.GetComponent<Rigidbody>().useGravity = true;
        goHalfBack.GetComponent<MeshFilter>().mesh = CutMesh.Instance().GetNegativeHalf(go, p);
        goHalfBack.GetComponent<MeshCollider>().sharedMesh = goHalfBack.GetComponent<MeshFilter>().mesh;
        goHalfBack.collider.material = go.collider.material;
        
        if(goHalfBack.GetComponent<MeshFilter>().mesh.vertexCount != 0)
        {
            goHalfBack.rigidbody.SetDensity(1);
        }
        goHalfBack.rigidbody.mass = goHalfBack.rigidbody.mass; //fix for Unity 3.5
        goHalfBack.rigidbody.Sleep();
        
        sleepList.Add(goHalfFront);
        sleepList.Add(goHalfBack);
    }

    /// <summary>
    /// Moves go's FixedJoint, if it has one with a connected body, to whichever half has its
    /// centerOfMass nearer that body's position, then puts that half to sleep.
    /// </summary>
    void CheckFixedJoint(GameObject go)
    {
        FixedJoint originalFJ = go.GetComponent<FixedJoint>();
        if(originalFJ != null)
        {
            Rigidbody connectedRB = originalFJ.connectedBody;
            if(connectedRB != null)
            {
                // Find out which mesh should connect to the connectedRB
                Vector3 relativePos_Front = goHalfFront.rigidbody.centerOfMass - connectedRB.gameObject.transform.position;
                Vector3 relativePos_Back = goHalfBack.rigidbody.centerOfMass - connectedRB.gameObject.transform.position;
                
                // Assign FixedJoint
                if(relativePos_Front.sqrMagnitude > relativePos_Back.sqrMagnitude)
                {
                    FixedJoint newFJ = goHalfBack.AddComponent<FixedJoint>();
                    newFJ.connectedBody = originalFJ.connectedBody;
                    goHalfBack.rigidbody.Sleep();
                }
                else
                {
                    FixedJoint newFJ = goHalfFront.AddComponent<FixedJoint>();
                    newFJ.connectedBody = originalFJ.connectedBody;
                    goHalfFront.rigidbody.Sleep();
                }
            }
        }
    }

    /// <summary>
    /// Recreates each HingeJoint on go on the half whose centerOfMass is nearer the hinge anchor,
    /// keeping the connected body and axis.
    /// </summary>
    void CheckHingeJoint(GameObject go)
    {
        HingeJoint[] outputHJ = go.GetComponents<HingeJoint>();
        if (outputHJ != null)
        {
            foreach( HingeJoint srcHJ in outputHJ )
            {
                // Turns the local anchor into a world-space offset from go's position: scale by
                // localScale, then rotate; the position itself is added below.
                Vector3 worldAnchor = srcHJ.anchor;
                worldAnchor.Scale(go.transform.localScale);
                worldAnchor = go.transform.rotation * worldAnchor;
                
                // Find out which mesh should connect to the axis
                Vector3 relativePos_Front = goHalfFront.rigidbody.centerOfMass - (go.transform.position + worldAnchor);
                Vector3 relativePos_Back = goHalfBack.rigidbody.centerOfMass - (go.transform.position + worldAnchor);
                
                // Assign HingeJoint
                HingeJoint newHJ;
                if(relativePos_Front.sqrMagnitude > relativePos_Back.sqrMagnitude)
                {
                    newHJ = goHalfBack.AddComponent<HingeJoint>();
                    // The new anchor is the same world point expressed relative to the chosen
                    // half's position.
                    newHJ.anchor = go.transform.position + worldAnchor - goHalfBack.transform.position;
                }
                else
                {
                    newHJ = goHalfFront.AddComponent<HingeJoint>();
                    newHJ.anchor = go.transform.position + worldAnchor - goHalfFront.transform.position;
                }
                newHJ.connectedBody = srcHJ.connectedBody;
                newHJ.axis = srcHJ.axis;
            }
        }
    }

    //------------------------------ CHECK CONNECTED BODY ---------------------------
    
    void AssignConnectedBody(Joint j)
    {
        RaycastHit rh;
        float distToFront = -1.0f;
        float distToBack = -1.0f;

        // The ray starts at the joint's position and points along its anchor, scaled and rotated
        // into world space like the hinge anchor.
        Vector3 axis = j.anchor;
        axis.Scale(j.transform.localScale);
        axis = j.transform.rotation * axis;
        // Each ray is limited to 100 units; a miss leaves the distance at -1.
        if(goHalfFront.collider.Raycast( new Ray(j.transform.position, axis), out rh, 100))
        {
            distToFront = rh.distance;
        }
        if(goHalfBack.collider.Raycast( new Ray(j.transform.position, axis), out rh, 100))
        {
            distToBack = rh.distance;            
        }

        bool bAssignBack = false;
        // When neither half is hit, the half with the nearer centerOfMass wins.
        if(distToFront < 0 && distToBack < 0)
        {
            Vector3 relativePos_Front = goHalfFront.rigidbody.centerOfMass - (j.gameObject.transform.position + j.anchor);
            Vector3 relativePos_Back = goHalfBack.rigidbody.centerOfMass - (j.gameObject.transform.position + j.anchor);
            if(relativePos_Front.sqrMagnitude > relativePos_Back.sqrMagnitude)
            {
                bAssignBack = true;
            }
        }
        else
        {
            // Back wins when only back is hit, or when both are hit and back is closer: front 3,
            // back 2 picks back; every other case picks front.
            if(distToFront < 0 && distToBack > 0)
            {
                bAssignBack = true;
            }
            else if  (distToFront > 0 && distToBack > 0 && distToBack < distToFront)
            {
                bAssignBack = true;
            }
        }
        
        ConnectList2 cl;
        if(bAssignBack)
        {
            j.connectedBody = goHalfBack.rigidbody;
            cl = goHalfBack.GetComponent<ConnectList2>();
            if(cl == null)
            {
                cl = goHalfBack.AddComponent<ConnectList2>();
            }
        }
        else
        {
            j.connectedBody = goHalfFront.rigidbody;
            cl = goHalfFront.GetComponent<ConnectList2>();
            if(cl == null)
            {
                cl = goHalfFront.AddComponent<ConnectList2>();
            }
        }
        
        if(cl.rbs == null)
        {
            // Four slots are made on first use.
            cl.rbs = new Rigidbody[4];
        }
        
        // Fills the first empty slot; when all four are taken, this body is not recorded.
        for(int i=0; i<cl.rbs.Length; i++)
        {
            if(cl.rbs[i] == null)
            {
                cl.rbs[i] = j.rigidbody;
                break;
            }
        }
    }

    /// <summary>
    /// For each body listed in go's ConnectList2, reassigns every joint on it that still connects
    /// to go, so those joints end up on a half.
    /// </summary>
    void CheckConnectedBody(GameObject go)
    {
        ConnectList2 cl = go.GetComponent<ConnectList2>();
        if(cl != null)
        {
            for(int i=0; i<cl.rbs.Length; i++)
            {
                if(cl.rbs[i] != null)
                {
                    Joint[] outputJoints = cl.rbs[i].gameObject.GetComponents<Joint>();
                    if (outputJoints != null)
                    {                        
                        foreach( Joint j in outputJoints )
                        {
                            if(j.connectedBody == go.rigidbody)
                            {
                                AssignConnectedBody(j);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs the cutting stroke: press stores the start point, holding draws the line, and release
    /// cuts whatever the stroke's plane crosses.
    /// </summary>
    void ProcessLeftMouse()
    {
        if (isRotating)
        {
            return;
        }

        // Left Control with no stroke in progress belongs to rotation instead.
        if (!isCutting && Input.GetKey(KeyCode.LeftControl))
        {
            return;
        }

        if (remainingCuts <= 0)
        {
            return;
        }

        // Left-mouse: down
        if (Input.GetMouseButtonDown (0)) 
        {
            pDown 		= Input.mousePosition;
            isCutting 	= true;
        }
        
        // Left-mouse: up
        if (Input.GetMouseButtonUp (0) && isCutting) 
        {
            Line.enabled = false;
            
            pUp = Input.mousePosition;
            
            // A click without dragging cannot define a plane, so nothing is cut and no cut is
            // used.
            if(pUp == pDown)
            {
                isCutting = false;
                return;
            }
            
            // Plane through the camera and both stroke points; see CreatePlane.
            Plane p = CreatePlane();
            
            bool bCut = false;
            
            // Find which ones we should cut, and call Cut()
            GameObject[] objects = GameObject.FindGameObjectsWithTag("CutMe");
            // Ordinary pieces are split and then destroyed.
            foreach(GameObject go in objects)
            {
                if (CutMesh.Instance ().CheckCut (go, p, pDown, pUp)) 
                {
                    Cut (go, p);
                    CheckFixedJoint(go);
                    CheckHingeJoint(go);
                    CheckConnectedBody(go);
                    bCut = true;
                    GameObject.Destroy(go);
                }
            }
            
            // Find which ones we should cut, and call Cut()
            objects = GameObject.FindGameObjectsWithTag("CutMe ORG");
            // "CutMe ORG" objects are split like the others but only deactivated, not destroyed.
            foreach(GameObject go in objects)
            {
                if (CutMesh.Instance ().CheckCut (go, p, pDown, pUp)) 
                {
                    Cut (go, p);
                    CheckFixedJoint(go);
                    CheckHingeJoint(go);
                    CheckConnectedBody(go);
                    bCut = true;
                    go.active = false;
                }
            }
            
            // Strings that the stroke crosses are removed outright, with no halves.
            objects = GameObject.FindGameObjectsWithTag("String");
            foreach(GameObject go in objects)
            {
                if (CutMesh.Instance ().CheckCut (go, p, pDown, pUp)) 
                {
                    GameObject.Destroy(go);
                    bCut = true;
                    OnDestroySpring();
                }
            }
            
            // One stroke uses one cut however many objects it splits.
            if(bCut)
            {
                remainingCuts --;
                SoundManager.PlaySound(SoundState.Cut);
            }
            isCutting = false;
        }
        
        // Left-Mouse: pressing
        if (Input.GetMouseButton (0) && isCutting) {
            
            Line.enabled = true;
            Line.SetWidth(0.008f, 0.008f);
            // Points are placed 1 unit past the near clip plane so the line is drawn in front of
            // the scene.
            Line.SetPosition(0, Camera.main.ScreenToWorldPoint(new Vector3(pDown.x, pDown.y, 1+Camera.main.nearClipPlane)));
            Line.SetPosition(1, Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1+Camera.main.nearClipPlane)));
        }
    }

    /// <summary>
    /// Orbits the camera while Left Control and the left button are held; the drag is only
    /// previewed until release, when it is added to x and y.
    /// </summary>
    void ProcessRotation()
    {
        if (isCutting)
        {
            return;
        }

        // Turns with the left button while Left Control is held.
        if (!isRotating && !Input.GetKey(KeyCode.LeftControl))
        {
            return;
        }
        
        // Rotating: down
        if (Input.GetMouseButtonDown (0)) 
        {
            pDownRotation 		= Input.mousePosition;
            isRotating 		= true;
        }
        
        // Rotating: pressing
        if (Input.GetMouseButton (0) && isRotating) {
            
            float deltaX = Input.mousePosition.x - pDownRotation.x;
            float deltaY = Input.mousePosition.y - pDownRotation.y;
            
            Transform camera = Camera.main.transform;
            // Each screen pixel of drag turns 0.2 degrees: dragging 100 pixels right adds 20
            // degrees of yaw, and dragging up lowers pitch.
            Quaternion rotation = Quaternion.Euler(x-deltaY*0.2f, y+deltaX*0.2f, 0);
            Vector3 position = rotation * new Vector3(0.0f, 0.0f, -Distance) + this.Target.position;

            // Temporily update local GameObject rotation, no actual x,y update
            camera.rotation = rotation;
            camera.position = position;
        }
        
        // Rotating: up
        if (Input.GetMouseButtonUp (0) && isRotating) {
            
            float deltaX = Input.mousePosition.x - pDownRotation.x;
            float deltaY = Input.mousePosition.y - pDownRotation.y;

            // Commits the same delta the preview used, so the camera stays where it was last
            // drawn.
            x -= deltaY*0.2f;
            y += deltaX*0.2f;
            isRotating = false;
        }
    }

    /// <summary>
    /// Pans with the middle button by moving Target and re-placing the camera.
    /// </summary>
    void ProcessMiddleMouse()
    {
        // Middle-mouse: down
        if (Input.GetMouseButtonDown (2)) 
        {
            pDownMiddle 	= Input.mousePosition;
            orgPan = Target.transform.position;
        }
        
        // Middle-Mouse: pressing
        if (Input.GetMouseButton (2)) 
        {
            // a and b are the press point and the current cursor projected to the orbit distance;
            // moving Target by a - b makes the scene follow the cursor.
            Vector3 a = Camera.main.ScreenToWorldPoint(new Vector3(pDownMiddle.x,		pDownMiddle.y,		Distance));
            Vector3 b = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,	Input.mousePosition.y, Distance));
            Target.position = orgPan + (a-b);

            UpdateCamera();

        }
    }

    void ProcessScrollWheel()
    {
        if(Event.current != null && Event.current.type == EventType.ScrollWheel)
        {
            // A wheel delta of 3 adds 1.5 to Distance, so the camera moves farther out.
            Distance += Event.current.delta.y * 0.5f;
            
            Transform camera = Camera.main.transform;

            Quaternion rotation = Quaternion.Euler(x, y, 0);
            Vector3 position = rotation * new Vector3(0.0f, 0.0f, -Distance) + this.Target.position;

            camera.rotation = rotation;
            camera.position = position;
        }
    }

    /// <summary>
    /// Nothing runs while a scene is loading, since the GUIText objects and other scene objects may
    /// not be found yet.
    /// </summary>
    void Update()
    {
        if (Application.isLoadingLevel)
            return;

        // Remaining Cuts
        if(TextRemainingCuts == null)
        {
            TextRemainingCuts = GameObject.Find("txtRemainingCuts").GetComponent<GUIText>();
            TextRemainingScore = GameObject.Find("txtRemainingScore").GetComponent<GUIText>();
            TextTotalScore = GameObject.Find("txtTotalScore").GetComponent<GUIText>();
            TextLevel = GameObject.Find("txtLevel").GetComponent<GUIText>();
        }

		TextRemainingCuts.text = "Cuts\n" + remainingCuts.ToString();
        TextRemainingScore.text = "Score\n" + ScoreManager.REMAINING_SCORE[GetLevel()];
        TextTotalScore.text = "Total\nScore\n" + ScoreManager.TOTAL_SCORE;
        TextLevel.text = "LEVEL " + (GetLevel() + 1) + "\n-------------";
        // Levels from 10 upward show two digits, so the underline gets two more dashes.
        if (GetLevel() >= 9)
        {
            TextLevel.text += "--";
        }
        
        // Wakes halves made by the previous frame's cut; a cut made below this frame is woken next
        // frame.
        if(sleepList.Count > 0)
        {
            foreach(GameObject go in sleepList)
            {
                go.rigidbody.WakeUp();
            }
            sleepList.Clear();
        }
        
        ProcessLeftMouse();
        ProcessRotation();
        ProcessMiddleMouse();
    }

    /// <summary>
    /// frameStep runs from 30 down past 0, so every 31 fixed steps this level's remaining score
    /// drops by 1, never below 0.
    /// </summary>
    void FixedUpdate()
    {
        frameStep --;
        if (frameStep < 0)
        {
            frameStep = FRAME_STEP;
            ScoreManager.REMAINING_SCORE[GetLevel()] --;

            if (ScoreManager.REMAINING_SCORE[GetLevel()] < 0)
            {
                ScoreManager.REMAINING_SCORE[GetLevel()] = 0;
            }
        }
    }

    /// <summary>
    /// The plane contains both stroke points on the near plane and the camera position, so it holds
    /// the view rays through them and cuts along the stroke as seen on screen.
    /// </summary>
    Plane CreatePlane()
    {
        // Return a plan that cut throught the object

        Vector3 p0 = Camera.main.ScreenToWorldPoint (new Vector3(pDown.x, pDown.y, Camera.main.nearClipPlane));
        Vector3 p1 = Camera.main.ScreenToWorldPoint (new Vector3(pUp.x, pUp.y, Camera.main.nearClipPlane));
        Vector3 p2 = Camera.main.transform.position;

        Plane p = new Plane(p0, p1, p2);

        return p;
    }

    /// <summary>
    /// Wraps the angle once by 360 when beyond ±360, then clamps; 370 with limits -90 and 90
    /// becomes 10.
    /// </summary>
    float ClampAngle (float angle, float min, float max)
    {
        if ( angle < -360 )
        {
            angle += 360;
        }
        if ( angle > 360 )
        {
            angle -= 360;
        }

        return Mathf.Clamp (angle, min, max);
    }
}
