/*
 * Controls one collectible block: its tier and type with the matching material, when its gravity
 * switches on as the player nears or something touches it, and the fever pull that drags it toward
 * EncoreMain's rigidbody each LateUpdate. Sub-components register in subDict under their concrete
 * type, so other code can fetch them with TryGetSub. BlockMainMgr handles activation and rigidbody
 * release from outside. This class reacts to FollowMove events and collisions on its own.
 */
using System;
using System.Collections.Generic;
using UniRx.Async;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceProviders;
using Timer = System.Timers.Timer;

namespace ETModel.Encore
{
    /// <summary>
    /// Runs in edit mode too, so Start, ApplyTypeByTier and OnDestroy check Application.isPlaying before
    /// touching materials, subscriptions or other objects.
    /// </summary>
    [ExecuteInEditMode]
    [ScrptsOrder(EScriptsOrder.LevelFragMain, -2)]
    public class BlockMain : NeeMono, IBlockMain
    {
        [Header("属性")]
        public Transform origin;

        /// <summary>
        /// Tier picks the look in ApplyTypeByTier: a block of type 0 or C吃 becomes B变色 at tier 4
        /// and above, and stays C吃 below that.
        /// </summary>
        public int tier = 1;
        public Rigidbody rb;
        public Collider col;
        public MeshRenderer meshRenderer;
        public Action onComposited;
        public bool debug = false;

        [Header("配置")]
        public EBlockType blockType;

        /// <summary>
        /// BlockSub_Anim sets this so that BlockMainMgr.EnableRb leaves the rigidbody kinematic for
        /// the animator.
        /// </summary>
        [NonSerialized] public bool isRbByAnim;
        public bool isCollected;
        public bool isComposited;
        public bool isFevered;
        /// <summary>
        /// isFevered marks a block captured by fever. isOnFever is cleared in LateUpdate once the
        /// block is collected or composited, which ends the pull toward the player.
        /// </summary>
        public bool isOnFever;

        /// <summary>
        /// Keys are each sub's runtime type, so there is one entry per concrete type, and TryGetSub
        /// must ask for that exact type.
        /// </summary>
        public Dictionary<Type, IBlockSub> subDict = new Dictionary<Type, IBlockSub>();

        [Header("配置2")] 
        public bool InitNoGravity = true;
        [Range(0,15)]
        public float gravityDistance = 3;

        protected void Awake()
        {
            // origin is overwritten with this transform here, so OnDestroy takes this whole
            // GameObject down.
            origin = transform;
            rb = rb ?? GetComponent<Rigidbody>();
            col = col ?? GetComponent<Collider>();
            meshRenderer = meshRenderer ?? GetComponent<MeshRenderer>();
        }

        // Start is called before the first frame update
        void Start()
        {
            ApplyTypeByTier();

            // The gravity-off start applies only while playing. The FollowMove subscription turns
            // gravity back on once the player gets close.
            if (Application.isPlaying && InitNoGravity)
            {
                rb.useGravity = false;
                Game.delegateMgr.Sub<FollowMove>(this, OnPlayerClsose);
            }
        }

        public void Fever()
        {
            if (this.isCollected || this.isComposited)
                return;
            if (this.isFevered)
                return;
            // The new tag makes other blocks' contact checks treat this one as a 可合成 contact.
            gameObject.tag = "可合成";
            isFevered = true;
            isOnFever = true;
            gameObject.layer = EncoreMain.instance.feverlayer;
            // A block that was not already C吃 is raised to tier 3 before being recast as C吃, so
            // ApplyTypeByTier keeps it C吃 (tier below 4).
            if (blockType != EBlockType.C吃)
            {
                this.tier = 3;
            }

            blockType = EBlockType.C吃;
            ApplyTypeByTier();

            // Physics is frozen so that only the LateUpdate lerp moves the block from now on.
            rb.isKinematic = true;
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            rb.useGravity = false;
     
            // The animator is disabled so it stops driving this transform while the fever pull
            // moves it.
            this.TryGetSub<BlockSub_Anim>(out var anim);
            if (anim && anim.anim)
                anim.anim.enabled = false;
        }

        private void OnPlayerClsose(FollowMove obj)
        {
            if (isFevered)
                return;
            if (this.isComposited || isCollected)
                return;
            // A positive dis means the block is still ahead of maxTran. With gravityDistance 3, a
            // block at x 12 and maxTran.x 10 gives dis 2, so gravity switches on.
            var dis = transform.position.x - obj.maxTran.x;
            if(debug)
                Log.Test(dis);
            if (dis < gravityDistance && rb)
            {
                rb.useGravity = true;
                rb.WakeUp();
            }
        }

        void OnCollisionEnter(Collision collision)
        {
            if (this.isFevered)
                return;
            if (InitNoGravity)
            {
                if (collision.gameObject.CompareTag("Player") || collision.gameObject.CompareTag("可合成") || collision.gameObject.CompareTag("砖块"))
                {
                    rb.useGravity = true;
                }
            }
        }

        void OnTriggerEnter(Collider other)
        {
            if (this.isFevered)
                return;
            if (InitNoGravity)
            {
                if (other.gameObject.CompareTag("Player") || other.gameObject.CompareTag("可合成") || other.gameObject.CompareTag("砖块"))
                {
                    rb.useGravity = true;
                }
            }
        }

        protected override void OnDestroy()
        {
            if (!Application.isPlaying)
            {
                return;
            }

            base.OnDestroy();
            // Because origin is this transform, destroying only the component in play mode also
            // destroys its GameObject.
            if (origin)
                Destroy(origin.gameObject);
        }

        void ApplyTypeByTier()
        {
            if (!Application.isPlaying)
                return;
            // Blocks of other types keep their current material; only the 0 and C吃 cases are
            // resolved here.
            if (blockType == 0 || blockType == EBlockType.C吃)
            {
                if (tier >= 4)
                {
                    blockType = EBlockType.B变色;
                    MatSet.instance.TryGetMat(blockType, out var mat);
                    meshRenderer.sharedMaterial = mat;
                }
                else
                {
                    blockType = EBlockType.C吃;
                    MatSet.instance.TryGetMat(blockType, out var mat);
                    meshRenderer.sharedMaterial = mat;
                }
            }
        }

        public void Func()
        {
           
        }

        private void LateUpdate()
        {
            if (isFevered)
            {
                if (isCollected || isComposited)
                {
                    this.isOnFever = false;
                }
                if (isOnFever)
                {
                    // The pull grows as the block nears. At distance 5 the factor is 2, so t is
                    // 3.5 × deltaTime. At 0.5 or closer the factor caps at 20 and t is 21.5 ×
                    // deltaTime, which Lerp clamps to 1 on long frames.
                    var factor = 10 / Mathf.Max(0.5f, (transform.position - EncoreMain.instance.rb.position).magnitude);
                    transform.position = Vector3.Lerp(transform.position, EncoreMain.instance.rb.position,(1.5f + factor)*Time.deltaTime);
                }
            }
        }

        public void AddSub<T>(T comp) where T : IBlockSub
        {
            var type = comp.GetType();
            // Dictionary.Add throws if a sub of the same concrete type is already registered.
            subDict.Add(type, comp);
        }

        public void RemoveSub<T>(T comp) where T : IBlockSub
        {
            var type = comp.GetType();
            subDict.Remove(type);
        }

        public void TryGetSub<T>(out T t) where T : class, IBlockSub
        {
            var type = typeof(T);
            subDict.TryGetValue(type, out var sub);
            t = sub as T;
        }
    }
}
