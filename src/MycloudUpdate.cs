/*
 * Spawns a cloud at a random spot on one earth half, grows it from zero to 2 to 6 times its prefab
 * size, then drifts it along MainManager.WindyDirection. Storms overlapping its trigger pull it
 * toward their average position and shrink it faster the more of them there are. Below a rendered
 * width of 1 it collapses to zero and destroys itself. The trigger callbacks fill hurcList, Update
 * consumes it, and FixedUpdate clears it when the cloud leaves the local storm's range. Start and
 * the destroy step keep MainManager.countObjMycloud in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MycloudUpdate : MonoBehaviour {
    private float scaleRate;
    private bool needDestroy;
    private ArrayList hurcList = new ArrayList();
    private MainManager mainManager;
    private float moveSpeed;
    private float initPosX;
    private bool updateFinish;
    private Vector3 randScale;
    private bool cloudReady;
    private bool isFarFromMe;
    private void Awake()
    {
         GetComponent<Renderer>().sortingLayerName = "Cloud";
    }

    private void Start() {
        this.needDestroy = false;
        updateFinish = false;
        cloudReady = false;
        isFarFromMe = false;
        // The X to Z scale ratio, used so both axes shrink in proportion. For example, a 2:1 cloud
        // loses 0.0064 in X and 0.0032 in Z per frame for each storm. randScale scales both axes
        // by the same factor, so growth keeps the ratio.
        this.scaleRate = this.transform.localScale.x / this.transform.localScale.z;
        this.mainManager = Camera.main.GetComponent<MainManager> ();
        this.moveSpeed = UnityEngine.Random.Range (0.001f, 0.01f);
        Vector3 tempPos = new Vector3 (UnityEngine.Random.Range (-MainManager.HalfEarthWidth, MainManager.HalfEarthWidth),
                                       0.2f,
                                       UnityEngine.Random.Range (-MainManager.LimitEarthHeight, MainManager.LimitEarthHeight));
        this.randScale = transform.localScale;
        float rand = UnityEngine.Random.Range (2f, 6f);
        this.randScale.x *= rand;
        this.randScale.z *= rand;
        this.initPosX = tempPos.x;
        // The parent is chosen from the sign of the random X. Because worldPositionStays is false,
        // the local position set next is relative to that half.
        this.transform.SetParent (initPosX < 0 ? this.mainManager.earthWest.transform : this.mainManager.earthEast.transform, false);
        this.transform.localPosition = tempPos;
        this.transform.localScale = Vector3.zero;
        this.transform.localEulerAngles = new Vector3 (0, UnityEngine.Random.Range (0f, 360f), 0);
        this.mainManager.countObjMycloud++;
    }

    private void Update() {
        if (updateFinish) {
            return;
        }
        // Growing blocks drift, wrapping, pruning and absorption. The lerp never lands exactly on
        // the target, so V3Equal's tolerance ends the growth.
        if (!cloudReady) {
            transform.localScale = Vector3.Lerp(transform.localScale, randScale, 5 * Time.deltaTime);
            if(V3Equal(transform.localScale, randScale)) {
                cloudReady = true;
            }
            return;
        }
        if (this.needDestroy) {
            // Shrinks by a fixed 0.012 per frame, not per second. Once X is about zero the count
            // drops, and updateFinish keeps Update idle until Unity removes the object at the end
            // of the frame.
            this.transform.localScale = Vector3.MoveTowards (this.transform.localScale, Vector3.zero, 0.012f);
            if (Mathf.Approximately (this.transform.localScale.x, 0f)) {
                this.mainManager.countObjMycloud--;
                UnityEngine.Object.Destroy (this.gameObject);
                updateFinish = true;
            }
        } else {
            // Absorption runs only while storms overlap and the cloud is in range. The cloud moves
            // 0.01 per frame toward the storms' center.
            if (!isFarFromMe && this.hurcList.Count > 0) {
                this.transform.position = Vector3.MoveTowards (this.transform.position, findCenterPoint(this.hurcList), 0.01f);
                Vector3 tempScale = this.transform.localScale;
                tempScale.x -= 0.0032f * this.hurcList.Count * scaleRate;
                tempScale.z -= 0.0032f * this.hurcList.Count;
                this.transform.localScale = tempScale;
                // The world-space bounds width, not localScale, decides when absorption ends and
                // collapse begins.
                if (GetComponent<Renderer> ().bounds.size.x < 1.0f) {
                    this.hurcList.Clear ();
                    this.needDestroy = true;
                }
            } else {
                this.transform.Translate (MainManager.WindyDirection * moveSpeed, Space.World);
            }
        }
        // From here on everything runs every frame after growth: wrapping to the opposite edge,
        // pruning destroyed storms, and switching halves when X crosses 0 (reparenting keeps local
        // values).
        Vector3 tmpVector3 = this.transform.localPosition;
        if (Mathf.Abs(tmpVector3.x) > MainManager.HalfEarthWidth) {
            tmpVector3.x = tmpVector3.x < 0 ? MainManager.HalfEarthWidth : -MainManager.HalfEarthWidth;
            this.transform.localPosition = tmpVector3;
        }
        if (Mathf.Abs(tmpVector3.z) > MainManager.LimitEarthHeight) {
            tmpVector3.z = tmpVector3.z < 0 ? MainManager.LimitEarthHeight : -MainManager.LimitEarthHeight;
            this.transform.localPosition = tmpVector3;
        }
        //remove null gameobject
        if (this.hurcList.Count > 0) {
            // The i-- after RemoveAt makes the entry shifted into slot i get checked as well.
            for (int i = 0; i < this.hurcList.Count; i++) {
                if ((GameObject)this.hurcList[i] == null) {
                    this.hurcList.RemoveAt(i);
                    i--;
                }
            }
        }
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
    }
    void FixedUpdate() {
        if (mainManager.mineHurc != null) {
            float val = Vector3.Distance(transform.position, mainManager.mineHurc.transform.position);
            if (val > MainManager.FAR_FROM_ME_DIST_STUFF) {
                if (!isFarFromMe) {
                    GetComponent<MeshRenderer>().enabled = false;
                    // The collider is turned off along with the renderer, so clouds out of range
                    // cannot be absorbed. A disabled collider gets no exit events, and turning it
                    // on again sends enter events anew, so the storms over it are dropped here.
                    GetComponent<MeshCollider>().enabled = false;
                    this.hurcList.Clear ();
                    isFarFromMe = true;
                }
            }
            else {
                if (isFarFromMe) {
                    GetComponent<MeshRenderer>().enabled = true;
                    GetComponent<MeshCollider>().enabled = true;
                    isFarFromMe = false;
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other) {
        if (other.gameObject.tag == "TAG_HURC") {
            this.hurcList.Add (other.gameObject);
        }
    }

    private void OnTriggerExit(Collider other) {
        if (other.gameObject.tag == "TAG_HURC") {
            this.hurcList.Remove (other.gameObject);
        }
    }
    /// <summary>
    /// True when the squared distance is under 0.001, i.e. the vectors are closer than about 0.0316
    /// units.
    /// </summary>
    private bool V3Equal(Vector3 a, Vector3 b) {
        return Vector3.SqrMagnitude(a - b) < 0.001f;
    }
    /// <summary>
    /// Averages the non-null storm positions; for example, storms at (0,0,0) and (2,0,4) give
    /// (1,0,2). With no usable entries it returns the cloud's own position, so MoveTowards leaves
    /// the cloud in place.
    /// </summary>
    private Vector3 findCenterPoint(ArrayList hurcList) {
        if (hurcList.Count == 0) {
            return transform.position;
        }
        if (hurcList.Count == 1) {
            if ((GameObject)hurcList [0] != null) {
                return ((GameObject)hurcList[0]).transform.position;
            } else {
                return transform.position;
            }
        }
        Vector3 res = Vector3.zero;
        float nRes = 0;
        for (int i = 0; i < hurcList.Count; i++) {
            if ((GameObject)hurcList [i] != null) {
                res = res + ((GameObject)hurcList[i]).transform.position;
                nRes++;
            }
        }
        if (nRes > 0) {
            return res / nRes;
        } else {
            return transform.position;
        }
    }
}
