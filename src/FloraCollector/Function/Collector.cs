/*
 * Runs a buildable collector that turns elapsed server time into stored product units and hands
 * them out as item drops. Its state lives in the networked object's ZDO: a last-update timestamp,
 * a partial-progress timer and the unit count, so every peer reads the same level. Awake seeds the
 * timestamp and schedules UpdateTicks. Only the owner advances progress there, but every peer
 * refreshes the working effect. Interact routes extraction through an RPC that spawns one drop per
 * stored unit, resets the count and tells all peers to refresh their effects.
 */
using System;
using UnityEngine;

namespace FloraCollector.Function
{
    public class Collector : MonoBehaviour, Hoverable, Interactable
    {
        public string m_name = "";
        public Transform m_spawnPoint = null!;
        /// <summary>
        /// Seconds of progress needed for one unit. SetupPrefabs and the Awake patch overwrite it
        /// from config.
        /// </summary>
        public float m_secPerUnit = 1200f;
        /// <summary>
        /// Cap on stored units. IncreaseLevel clamps to it, and UpdateTicks stops adding progress
        /// once it is reached.
        /// </summary>
        public int m_maxProduct = 4;
        public ItemDrop m_productItem = null!;
        public EffectList m_spawnEffect = new();
        public GameObject m_workingEffect = null!;
        public string m_extractText = "$bmc_collector_extract";
        public string m_collectingText = "$bmc_collector_collecting";
        public string m_fullText = "$bmc_collector_full";
        
        public ZNetView m_nview = null!;

        private Collider m_collider = null!;
        
        private Piece m_piece = null!;
        
        public void Awake()
        {
            m_nview = GetComponent<ZNetView>();
            m_collider = GetComponentInChildren<Collider>();
            
            m_piece = GetComponent<Piece>();
            
            // Without a ZDO there is nowhere to keep state, so the RPCs and the repeating tick are
            // never set up.
            if (m_nview.GetZDO() == null)
            {
                return;
            }

            // Only the owner writes, and only while the value is unset, so placement time becomes
            // the start and a reload keeps the stored timestamp.
            if (m_nview.IsOwner() && m_nview.GetZDO().GetLong(ZDOVars.s_lastTime, 0L) == 0L)
            {
                m_nview.GetZDO().Set(ZDOVars.s_lastTime, ZNet.instance.GetTime().Ticks);
            }
            
            m_nview.Register(nameof(RPC_Extract), new Action<long>(RPC_Extract));
            m_nview.Register(nameof(RPC_UpdateEffects), new Action<long>(RPC_UpdateEffects));
      
            // The first tick runs at once and then every 10 seconds. Each tick catches up on all
            // time elapsed since the previous one.
            InvokeRepeating(nameof(UpdateTicks), 0f, 10f);
        }
        
        public string GetHoverText()
        {
            if (!PrivateArea.CheckAccess(base.transform.position, 0f, false, false))
            {
                return Localization.instance.Localize(this.m_name + "\n$bmc_noaccess");
            }

            int level = GetLevel();

            string status = GetStatusText();
            string product = m_productItem.m_itemData.m_shared.m_name;

            string text = m_name + "\n" + status + " " + product + "\n( " + level + " / " + m_maxProduct + " ) <color=orange>" + TimeLeft() + "</color>";

            if (level > 0)
            {
                text += "\n[<color=yellow><b>$KEY_Use</b></color>] " + m_extractText;
            }

            return Localization.instance.Localize(text);
        }

        public string GetHoverName()
        {
            return m_name;
        }

        public bool Interact(Humanoid character, bool repeat, bool alt)
        {
            if (repeat)
            {
                return false;
            }

            // Without ward access the press counts as handled, but nothing is extracted.
            if (!PrivateArea.CheckAccess(base.transform.position, 0f, true, false))
            {
                return true;
            }

            if (GetLevel() <= 0)
            {
                return false;
            }
            
            Extract();

            return true;
        }

        public string GetStatusText()
        {
            return GetLevel() < m_maxProduct ? m_collectingText : m_fullText;
        }
        
        public bool UseItem(Humanoid user, ItemDrop.ItemData item)
        {
            return false;
        }

        public void Extract()
        {
            m_nview.InvokeRPC(nameof(RPC_Extract));
        }

        public void RPC_Extract(long caller)
        {
            // The count is read before ResetLevel runs, so it decides how many drops spawn.
            int level = GetLevel();
            
            if (level <= 0)
            {
                return;
            }

            m_spawnEffect.Create(m_spawnPoint.position, Quaternion.identity, null, 1F, -1);

            for (int i = 0; i < level; i++)
            {
                Vector2 offset = UnityEngine.Random.insideUnitCircle * 0.5f;

                // Each drop lands within 0.5 units sideways and 0.25 units higher than the
                // previous one. For example, three units spawn at heights 0, 0.25 and 0.5 above
                // the spawn point.
                Vector3 pos = m_spawnPoint.position + new Vector3(offset.x, 0.25f * i, offset.y);
                UnityEngine.Object.Instantiate<ItemDrop>(m_productItem, pos, Quaternion.identity);
            }

            ResetLevel();
            
            // All peers refresh the working effect, since the count is now below the cap.
            m_nview.InvokeRPC(ZNetView.Everybody, nameof(RPC_UpdateEffects));
        }

        private float GetTimeSinceLastUpdate()
        {
            // A missing timestamp defaults to now, which gives zero elapsed time.
            DateTime lastTime = new DateTime(m_nview.GetZDO().GetLong(ZDOVars.s_lastTime, ZNet.instance.GetTime().Ticks));
            DateTime now = ZNet.instance.GetTime();
            TimeSpan t = now - lastTime;
            // Storing now makes each call consume the elapsed time, so the next call measures only
            // from here.
            m_nview.GetZDO().Set(ZDOVars.s_lastTime, now.Ticks);

            double timePast = t.TotalSeconds;

            // A server clock that moved backwards yields zero rather than negative progress.
            if (timePast < 0.0)
            {
                timePast = 0.0;
            }

            return (float)timePast;
        }

        public void ResetLevel()
        {
            this.m_nview.GetZDO().Set(ZDOVars.s_level, 0, false);
        }

        public void IncreaseLevel(int i)
        {
            int level = GetLevel();
            level += i;
            level = Mathf.Clamp(level, 0, m_maxProduct);
            this.m_nview.GetZDO().Set(ZDOVars.s_level, level, false);
        }

        public int GetLevel()
        {
            return m_nview.GetZDO() != null ? m_nview.GetZDO().GetInt(ZDOVars.s_level, 0) : 0;
        }
        
        public void UpdateTicks()
        {
            if (this.m_nview.IsOwner())
            {
                // This is called before the cap check, so time spent full is consumed and never
                // builds up progress.
                float time = GetTimeSinceLastUpdate();
                int level = GetLevel();

                if (level < m_maxProduct)
                {
                    float timer = m_nview.GetZDO().GetFloat(ZDOVars.s_product, 0f);

                    timer += time;

                    if (timer > m_secPerUnit)
                    {
                        // Example with 1200 s per unit: a stored 1195 plus 10 gives 1205, so one
                        // unit is added and the timer restarts at 0.
                        int units = (int)(timer / m_secPerUnit);
                        IncreaseLevel(units);
                        timer = 0f;
                    }

                    m_nview.GetZDO().Set(ZDOVars.s_product, timer);
                }
            }

            UpdateEffects();
        }

        public void RPC_UpdateEffects(long caller)
        {
            UpdateEffects();
        }
        
        public void UpdateEffects()
        {
            bool hasProduction = GetLevel() < m_maxProduct;
            
            m_workingEffect.SetActive(hasProduction);
        }

        private string TimeLeft()
        {
            string r = "";
            
            if (GetLevel() == m_maxProduct)
            {
                return r;
            }
            
            // Only the owner shows a countdown. Other peers get an empty string.
            if (!m_nview.IsValid() || !m_nview.IsOwner())
            {
                return r;
            }
            
            float timer =  m_nview.GetZDO().GetFloat(ZDOVars.s_product, 0f);

            float timeLeft = m_secPerUnit - timer - Time.deltaTime;

            // Example: 1200 s per unit with 300 s stored leaves about 900 s, shown as [ 15:00 ].
            int minutes = (int)timeLeft / 60;
            int seconds = (int)timeLeft % 60;
            
            r = $"[ {minutes:00}:{seconds:00} ]";
            
            return r;
        }
    }
}
