/*
 * Drives a networked homing missile that stays idle until a storm enters its trigger. Once
 * launched it climbs, tilts and chases the nearest visible storm, then explodes or sinks. Only the
 * master client steers it, collects targets and destroys the object. Other clients reparent it
 * across the two earth halves, play its effects, and treat a nonzero X rotation as the launch
 * signal. Launch and explosion reach every client through launchRPC and bombRPC, and the explosion
 * then runs bombStart and needDestroy in turn. Start and OnDestroy keep
 * MainManager.countObjMissile in step, and FixedUpdate hides the missile when it is far from the
 * local player's storm.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class MissileUpdate : MonoBehaviour {
    public BoxCollider colliderBomb;
    public SphereCollider colliderBombRange;
    private bool isDown;
    private bool isBomb;
    private Vector3 moveDirection;
    /// <summary>
    /// Storm objects inside the trigger. It is filled only on the master client by OnTriggerEnter,
    /// pruned by OnTriggerExit and Update, and sorted nearest-first by Update before a target is
    /// picked.
    /// </summary>
    private ArrayList hurcList = new ArrayList();
    private float angleX;
    /// <summary>
    /// Time.time at Start and again at launch. The 2-second pitch ramp, the 2-second trigger grace,
    /// the pitch lock after 2 seconds and the yaw smoothing after 3 seconds are all measured from
    /// it.
    /// </summary>
    private float activateTime;
    private MainManager mainManager;
    /// <summary>
    /// A negative local X means earthWest is the parent, otherwise earthEast. Update rewrites it
    /// whenever the missile crosses X = 0, so the check always compares against the current side.
    /// </summary>
    private float initPosX;
    private bool updateFinish;
    private bool isFarFromMe;
    public bool isActivate {
        get;
        set;
    }
    private Coroutine countDownCor;
    private void Start() {
        isActivate = false;
        isDown = false;
        isBomb = false;
        updateFinish = false;
        isFarFromMe = false;
        this.angleX = 0f;
        this.activateTime = Time.time;
        this.moveDirection = Vector3.zero;
        this.mainManager = Camera.main.GetComponent<MainManager> ();
        this.initPosX = transform.position.x;
        // SetParent with worldPositionStays false keeps the spawn position as a local offset under
        // the chosen half. For example, a missile spawned at X = -3 ends up at local X = -3 under
        // earthWest.
        this.transform.SetParent (initPosX < 0 ? this.mainManager.earthWest.transform : this.mainManager.earthEast.transform, false);
        this.mainManager.countObjMissile++;
    }
    private void Update() {
        // An idle or exploded missile does nothing here. On non-master clients the only way out of
        // idle is noticing the launch tilt, which also restarts the activation clock.
        if (!isActivate || updateFinish) {
            if (!isActivate && !PhotonNetwork.isMasterClient) {
                if (!Mathf.Approximately(this.transform.rotation.eulerAngles.x, 0f)) {
                    this.activateTime = Time.time;
                    this.isActivate = true;
                }
            }
            return;
        }
        var ps = this.transform.GetChild (0).GetComponent<ParticleSystem>();
        if (!ps.isPlaying && !isBomb) {
            ps.Play ();
        }
        //transform.parent change check
        if (initPosX < 0) {
            if (this.transform.localPosition.x >= 0) {
                this.transform.SetParent (this.mainManager.earthEast.transform, false);
                this.initPosX = this.transform.localPosition.x;
            }
        } else {
            if (this.transform.localPosition.x < 0) {
                this.transform.SetParent (this.mainManager.earthWest.transform, false);
                this.initPosX = this.transform.localPosition.x;
            }
        }
        //missile update
        if (!PhotonNetwork.isMasterClient) {
            return;
        }
        // Starts the 30 to 50 second lifetime countdown if none is running yet. Once countDownCor
        // is set, it is never started again from here.
        if (countDownCor == null) {
            countDownCor = StartCoroutine (countDown ());
        }
        if (this.hurcList.Count > 0) {
            // Sorting nearest-first makes the loop steer at the closest storm that is still in
            // play and not hidden. Game-over and destroyed entries are removed in place, with i--
            // so the shifted next entry is not skipped, and break stops after the first valid
            // target.
            hurcList.Sort (new DistComparerClass (this));
            for (int i = 0; i < this.hurcList.Count; i++) {
                if ((GameObject)hurcList [i] != null) {
                    var tempHurcUpdate = ((GameObject)hurcList [i]).GetComponent<HurcUpdate> ();
                    if (tempHurcUpdate.isGameOver) {
                        hurcList.RemoveAt (i);
                        i--;
                    } else if (!tempHurcUpdate.isSkillHide) {
                        Vector3 tmpMoveDirection = ((GameObject)this.hurcList [i]).transform.position - this.transform.position;
                        // Normalized heading toward the target. Its Y is then overridden: 1 to
                        // climb while below 0.6, and 0 to fly level above it.
                        this.moveDirection = tmpMoveDirection / tmpMoveDirection.magnitude;
                        if (this.transform.position.y < 0.6f) {
                            this.moveDirection.y = 1f;
                        } else {
                            this.moveDirection.y = 0f;
                        }
                        Vector3 wantEuler = Quaternion.LookRotation (tmpMoveDirection).eulerAngles;
                        Vector3 oldEuler = this.transform.rotation.eulerAngles;
                        // Once 2 seconds have passed since activation, pitch is locked at 90
                        // degrees whatever the target's height.
                        if (Time.time - this.activateTime > 2f) {
                            wantEuler.x = 90f;
                        }
                        float diff = Mathf.Abs (wantEuler.y - oldEuler.y);
						// After 3 seconds the yaw eases instead of snapping, but only for gaps
						// between 10 and 180 degrees. For example, an old yaw of 100, a wanted yaw
						// of 150 and a deltaTime of 0.02 give t = 0.064 and a new yaw of 103.2.
						// Gaps of 180 or more, as when the angles straddle 0/360, still snap.
						if (Time.time - this.activateTime > 3f && diff > 10f && diff < 180f) {
                            wantEuler.y = Mathf.Lerp(oldEuler.y, wantEuler.y, 3.2f * Time.deltaTime);
                        }
                        this.transform.rotation = Quaternion.Euler (wantEuler);
                        break;
                    }
                } else {
                    hurcList.RemoveAt (i);
                    i--;
                }
            }
        }
        // During the first 2 seconds this overrides the pitch set above, ramping it 8 degrees per
        // frame: 8, 16, ... 88, then min(96, 90) = 90 on the twelfth frame, after which it holds
        // at 90.
        if (Time.time - this.activateTime < 2f) {
            Vector3 tempRoate = this.transform.rotation.eulerAngles;
            if (this.angleX >= 90f) {
                tempRoate.x = 90f;
            } else {
                this.angleX = Mathf.Min (this.angleX + 8, 90f);
                tempRoate.x = this.angleX;
            }
            this.transform.rotation = Quaternion.Euler (tempRoate);
        }
        // A missile whose countdown has run out, or one that has been bombed, sinks at -0.1 in Y
        // on top of its horizontal heading.
        if (this.isDown) {
            this.moveDirection.y = -0.1f;
        }
        if (this.isBomb) {
            this.moveDirection.y = -0.1f;
        }
        // The heading stays zero while no target has been chosen and the missile is not sinking;
        // the missile then flies level toward the local player's storm with pitch 90. Otherwise
        // its height is held at or below 0.6 by clamping Y and zeroing the vertical part.
        if (this.moveDirection == Vector3.zero) {
            if (this.mainManager.mineHurc != null) {
                Vector3 tmpMoveDirection = this.mainManager.mineHurc.transform.position - this.transform.position;
                this.moveDirection = tmpMoveDirection / tmpMoveDirection.magnitude;
                this.moveDirection.y = 0f;
                Vector3 wantEuler = Quaternion.LookRotation (tmpMoveDirection).eulerAngles;
                wantEuler.x = 90f;
                this.transform.rotation = Quaternion.Euler (wantEuler);
            }
        } else {
            if (this.transform.position.y > 0.6f) {
                Vector3 tempPos = this.transform.position;
                tempPos.y = 0.6f;
                this.transform.position = tempPos;
                this.moveDirection.y = 0f;
            }
        }
        // Speed is 2 × 1.3 = 2.6 units per second times the heading, so a unit horizontal heading
        // covers 2.6 units a second.
        this.transform.Translate (this.moveDirection * 2f * 1.3f * Time.deltaTime, Space.World);
        Vector3 tmpVector3 = this.transform.localPosition;
        // Leaving the local X range wraps to the opposite edge, so an X just past +HalfEarthWidth
        // becomes -HalfEarthWidth. Z wraps the same way against LimitEarthHeight.
        if (Mathf.Abs (tmpVector3.x) > MainManager.HalfEarthWidth) {
            tmpVector3.x = tmpVector3.x < 0 ? MainManager.HalfEarthWidth : -MainManager.HalfEarthWidth;
            this.transform.localPosition = tmpVector3;
        }
        if (Mathf.Abs (tmpVector3.z) > MainManager.LimitEarthHeight) {
            tmpVector3.z = tmpVector3.z < 0 ? MainManager.LimitEarthHeight : -MainManager.LimitEarthHeight;
            this.transform.localPosition = tmpVector3;
        }
    }
    /// <summary>
    /// Toggles rendering only on transitions across FAR_FROM_ME_DIST_STUFF from the local storm,
    /// tracked by isFarFromMe; the same flag mutes the launch and explosion sounds. Nothing changes
    /// while mineHurc is null.
    /// </summary>
    void FixedUpdate() {
        if (mainManager.mineHurc != null) {
            float val = Vector3.Distance(transform.position, mainManager.mineHurc.transform.position);
            if(val > MainManager.FAR_FROM_ME_DIST_STUFF) {
                if (!isFarFromMe) {
                    GetComponent<MeshRenderer>().enabled = false;
                    transform.GetChild(0).gameObject.SetActive(false); //vfx
                    transform.GetChild(1).gameObject.SetActive(false); //boom vfx
                    transform.GetChild(2).gameObject.SetActive(false); //boom vfx
                    isFarFromMe = true;
                }
            }
            else {
                if(isFarFromMe) {
                    GetComponent<MeshRenderer>().enabled = true;
                    transform.GetChild(0).gameObject.SetActive(true);
                    transform.GetChild(1).gameObject.SetActive(true);
                    transform.GetChild(2).gameObject.SetActive(true);
                    isFarFromMe = false;
                }
            }
        }
    }

    /// <summary>
    /// isBomb turns repeat calls into no-ops. After game over the explosion runs locally only;
    /// otherwise it is sent to every client by RPC.
    /// </summary>
    public void bomb() {
        if (isBomb) {
            return;
        }
        this.isBomb = true;
        if (mainManager.isGameOver) {
            this.bombRPC();
        } else {
            this.GetComponent<PhotonView> ().RPC ("bombRPC", PhotonTargets.All);
        }
    }
    [PunRPC]
    private void bombRPC() {
        // updateFinish is set once bombStart's delay has passed, so a late or repeated RPC cannot
        // restart the explosion. isBomb is set here too, so clients that never called bomb also
        // start sinking.
        if (updateFinish) {
            return;
        }
        this.isBomb = true;
        if (!isFarFromMe)
            AudioFX.Instance.missileb();
        var ps = this.transform.GetChild (0).GetComponent<ParticleSystem> ();
        ps.Stop ();
        StartCoroutine (bombStart ());
    }
    /// <summary>
    /// One second after bombRPC the missile stops updating, shows the blast and enables the range
    /// collider. needDestroy switches that collider off two seconds later, so the explosion lasts 3
    /// seconds before the master destroys the object over the network.
    /// </summary>
    private IEnumerator bombStart() {
        yield return new WaitForSeconds (1.0f);
        this.updateFinish = true;
        this.colliderBombRange.enabled = true;
        this.GetComponent<MeshRenderer> ().enabled = false;
        var ps1 = this.transform.GetChild (1).GetComponent<ParticleSystem> ();
        ps1.Play ();
        var ps2 = this.transform.GetChild (2).GetComponent<ParticleSystem> ();
        ps2.Play ();
        StartCoroutine (needDestroy ());
    }
    private IEnumerator needDestroy() {
        yield return new WaitForSeconds (2.0f);
        this.colliderBombRange.enabled = false;
        if (PhotonNetwork.isMasterClient) {
            PhotonNetwork.Destroy (this.gameObject);
        }
    }
    /// <summary>
    /// Resets the activation clock on every client, so the 2- and 3-second windows count from
    /// launch rather than from spawn.
    /// </summary>
    [PunRPC]
    private void launchRPC() {
        this.activateTime = Time.time;
        if (!isFarFromMe)
            AudioFX.Instance.missilea();
        var ps = this.transform.GetChild (0).GetComponent<ParticleSystem> ();
        ps.Play ();
        isActivate = true;
    }
    void OnTriggerEnter(Collider other) {
        if (!PhotonNetwork.isMasterClient) {
            return;
        }
        // Storms are ignored for 2 seconds after spawn or launch. An idle missile reacts only to
        // storms that carry a PhotonView, and nothing is added after game over.
        if (Time.time - this.activateTime < 2f) {
            return;
        }
        if (other.gameObject.tag == "TAG_HURC") {
            var tempPV = other.gameObject.GetComponent<PhotonView>();
            if (!isActivate && tempPV == null) {
                return;
            }
            if (this.mainManager.isGameOver) {
                return;
            }
            var tmpHurcUpdate = other.gameObject.GetComponent<HurcUpdate>();
            // Hidden storms and storms still waiting for their first network update are not
            // tracked. The first tracked storm launches an idle missile on all clients and starts
            // its countdown here.
            if (!tmpHurcUpdate.isSkillHide && !tmpHurcUpdate.isFirstNetUpdate) {
                this.hurcList.Add (other.gameObject);
                if (!isActivate) {
                    this.GetComponent<PhotonView>().RPC("launchRPC", PhotonTargets.All);
                    countDownCor = StartCoroutine (countDown ());
                }
            }
        }
    }
    void OnTriggerExit(Collider other) {
        if (!PhotonNetwork.isMasterClient) {
            return;
        }
        if (other.gameObject.tag == "TAG_HURC") {
            this.hurcList.Remove (other.gameObject);
        }
    }
    /// <summary>
    /// After a random 30 to 50 seconds the missile starts sinking, and needDestroy runs 2 seconds
    /// later.
    /// </summary>
    private IEnumerator countDown() {
        yield return new WaitForSeconds (UnityEngine.Random.Range (30f, 50f));
        this.isDown = true;
        StartCoroutine (needDestroy ());
    }
    private Vector3 CalculateBezierPoint(float t, Vector3 startPosition, Vector3 endPosition, Vector3 controlPoint) {
        float u = 1 - t;
        float tt = u * u;
        Vector3 pos = tt * startPosition;
        pos += 2 * u * t * controlPoint;
        pos += t * t * endPosition;
        return pos;
    }
    /// <summary>
    /// Pairs with the increment in Start to keep MainManager's live missile count.
    /// </summary>
    private void OnDestroy() {
        if (this.mainManager != null) {
            this.mainManager.countObjMissile--;
        }
    }
    /// <summary>
    /// Orders storm objects by ascending distance from the missile for the sort in Update. A null
    /// object or a null missile makes the pair compare equal.
    /// </summary>
    public class DistComparerClass : IComparer {
        MissileUpdate missileUpdate;
        public DistComparerClass(MissileUpdate mu) {
            missileUpdate = mu;
        }

        int IComparer.Compare(object a, object b) {
            if ((GameObject)a == null || (GameObject)b == null || missileUpdate == null) {
                return 0;
            }
            float distA = Vector3.Distance(((GameObject)a).transform.position, missileUpdate.transform.position);
            float distB = Vector3.Distance(((GameObject)b).transform.position, missileUpdate.transform.position);
            if (distA < distB) {
                return -1;
            } else if (distA > distB) {
                return 1;
            }
            return 0;
        }
    }
}
