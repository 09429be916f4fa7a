/*
 * Maps a rating tier to a sprite or to a particle effect, and spawns that effect beside the body
 * held by EncoreMain.instance.rb. Both play methods share currentParticle, so starting an effect
 * destroys the one spawned before it, and at most one effect from this component is alive at a
 * time. Awake publishes the component as the static instance.
 */
using DG.Tweening;
using UnityEngine;

namespace ETModel.Encore
{
    public class EmojiSet : NeeMono
    {
        public ParticleSystem[] animsGood;
        public ParticleSystem[] animsVeryGood;
        public ParticleSystem[] animsNormal;
        public ParticleSystem[] animsBad;
        public ParticleSystem[] animsVeryBad;

        public ParticleSystem[] anims;
        public ParticleSystem currentParticle;

        protected void Awake()
        {
            instance = this;
        }

        public static EmojiSet instance;

        public Sprite[] emojis;

        /// <summary>
        /// Tiers are 1-based: tier 1 returns emojis[0] and tier 3 returns emojis[2]. Zero, a
        /// negative tier or one above emojis.Length gives null.
        /// </summary>
        public Sprite GetEmoji(int tier)
        {
            if (tier > 0 && tier <= emojis.Length)
            {
                return emojis[tier - 1];
            }

            return null;
        }

        /// <summary>
        /// 播放特效
        /// </summary>
        /// <param name="i"> 评级</param>
        /// <param name="offset"> x轴偏移</param>
        public void PlayAnimRnd(int i, float offset)
        {
            // Every int lands in exactly one branch below, so this starting value is always
            // replaced: 3 picks animsVeryGood, 0 picks animsNormal and -5 picks animsVeryBad.
            ParticleSystem[] ars = animsGood;
            if (i > 1)
            {
                ars = animsVeryGood;
            }
            else if (i == 1)
            {
                ars = animsGood;
            }
            else if (i == 0)
            {
                ars = animsNormal;
            }
            else if (i == -1)
            {
                ars = animsBad;
            }
            else if (i < -1)
            {
                ars = animsVeryBad;
            }

            // The int overload excludes the upper bound, so rnd indexes 0..Length-1, and the
            // chosen array needs at least one entry.
            int rnd = Random.Range(0, ars.Length);
            if (currentParticle != null)
            {
                Destroy(currentParticle.gameObject);
            }

            // The effect sits at the body's x shifted by offset, at the body's z, and at a fixed
            // height of 0.1.
            Vector3 position = new Vector3(EncoreMain.instance.rb.position.x + offset, 0.1f, EncoreMain.instance.rb.position.z);
            currentParticle = Instantiate(ars[rnd], position, Quaternion.identity);
            currentParticle.Play();
        }

        /// <summary>
        /// 播放特效
        /// </summary>
        /// <param name="tier"> 评级</param>
        /// <param name="offset"> x轴偏移</param>
        public void PlayAnim(int tier, float offset)
        {
            // Only tiers above 1 play anything: tier 2 spawns anims[1], and tier 1 or below leaves
            // the current effect running.
            if (tier > 1 && tier <= emojis.Length)
            {
                if (currentParticle != null)
                {
                    Destroy(currentParticle.gameObject);
                }

                Vector3 position = new Vector3(EncoreMain.instance.rb.position.x + offset, 0.1f, EncoreMain.instance.rb.position.z);
                currentParticle = Instantiate(anims[tier - 1], position, Quaternion.identity);
                currentParticle.Play();
            }
        }
    }
}
