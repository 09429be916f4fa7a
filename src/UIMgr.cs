/*
 * A MonoMgr-based manager that tracks UI windows by type string in a dictionary and a list, and
 * parents each window under the layer object picked by its EWindowLayer. CreateMain reuses a
 * registered window, or instantiates the loader's prefab "_UI/" plus the type. It then parents the
 * window to its default layer and awaits Show. Show, Close, Remove and Get look the window up by
 * type string; only Remove drops it from both collections and destroys it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ETModel;
using UniRx.Async;
using ETModel.Core;

namespace ETModel
{
	public class UIMgr : MonoMgr<UIMgr>
	{
        //view 父物体用以区分层
		public GameObject Root;
		public Camera cam ;

        //view 数据存储
		public Dictionary<string, UIMain> uiDict = new Dictionary<string, UIMain>();
        public List<UIMain> uiList = new List<UIMain>();
        /// <summary>
        /// Indexed by the integer value of EWindowLayer, so its order must match the enum's values.
        /// </summary>
        public List<GameObject> layersList;

        protected override void Awake()
        {
            base.Awake(); 
            cam = Camera.main;
            // Looks the scene object up by the name "UI"; Root stays null if no such object exists
            // when Awake runs.
            Root = GameObject.Find("UI");
        }
        /// <summary>
        /// 
        /// 加入对象到基本UI列表
        /// </summary>
        /// <param name="main">UI</param>
        /// <param name="layer">所处层级</param>
        /// <param name="uiType">类别</param>
        /// <returns></returns>
        public UIMain AddUIMain( UIMain main, EWindowLayer layer, string uiType)
        {
            if (main!=null)
            {
                // A type already registered keeps its first window; the new one is only logged,
                // yet it is still reparented below.
                if (this.uiDict.ContainsKey(uiType))
                {
                    Log.Debug("uimgr:create :exist "+ uiType);
                }
                else
                {
                    this.uiDict.Add(uiType, main);
                    this.uiList.Add(main);
                }
                SetViewParent(main, layer);
            }
            return main;
        }



        /// <summary>
        /// 
        /// 否详细的View  创建 且 显示 如果已存在 则显示
        /// 
        /// </summary>
        /// <param name="uiType"></param>
        /// <returns></returns>
        public async UniTask<UIMain> CreateMain(string uiType)
        {
            try
            {
                if (string.IsNullOrEmpty(uiType))
                {
                  
                    return null;
                }
          
                UIMain ui = null;
                //if this view had been created
                if (uiDict.ContainsKey(uiType)) {

                    ui = uiDict[uiType];
                    Log.Test("uimgr:create :exist " + uiType);
                }
                //else created new
                else
                {
                    // Loads "_UI/" plus the type, e.g. "_UI/Bag" for "Bag", and expects a UIMain
                    // on the loaded object's root.
                    GameObject gameObject = await Game.GetMgr<LoaderMgr>().Instantiate("_UI/" + uiType, null, null, false, true);

                    ui = gameObject.GetComponent<UIMain>();
                    ui.awakeHideen = false;
                }
                SetViewParent(ui, ui.defaultLayer);
                await ui.Show();
                return ui;
            }
            catch (Exception e)
            {
                // Any failure, including a missing UIMain, is rethrown as a plain Exception whose
                // message starts with the type and carries the original exception text.
                throw new Exception(uiType+" UI 错误: " + e.ToString());
            }
        }

        /// <summary>
        /// 关闭UI 
        /// </summary>
        /// <param name="uiType"></param>
        /// <param name="isToRemove"></param>
        /// <returns></returns>
        public async UniTask Close(string uiType, bool isToRemove = false)
        {
            UIMain ui;
            // An unregistered type is ignored; isToRemove is passed on to the window's own
            // CloseOrRemove.
            if (uiDict.TryGetValue(uiType, out ui))
            {
                await ui.CloseOrRemove(isToRemove);
                return;
            }
        }



        /// <summary>
        /// 显示UI
        /// </summary>
        /// <param name="uiType"></param>
        /// <returns></returns>
        public async UniTask<UIMain> Show(string uiType)
		{
            UIMain ui;
            //检查字典中图是否已经存在，这很重要
            if (uiDict.TryGetValue(uiType, out ui))
            {
                await ui.Show();
                return ui;
            }
            // Unlike CreateMain, Show never loads a missing window: it logs and returns null.
            Log.Error("SHow() : 不存在UI " + uiType);
            return null;
                       
        }
       
        //设置父层级
        public void SetViewParent(UIMain ui, EWindowLayer layer)
        {
            // Passing false keeps the window's local layout rather than its world placement; a
            // layer whose value is 2 puts it under layersList[2].
            ui.GetComponent<RectTransform>().SetParent(layersList[(int)layer].transform, false);
            ui.currentLayer = layer;
        }

        //根据类型移除view
        public void Remove(string uiType)
        {
            if (uiDict.TryGetValue(uiType, out var ui))
            {

                uiList.Remove(ui);
                uiDict.Remove(uiType);
                GameObject.Destroy(ui.gameObject);
                return;
            }
        }


        public UIMain Get(string uiType)
        {
            // Returns null for an unknown type, since TryGetValue leaves the out value at its
            // default.
            uiDict.TryGetValue(uiType, out var ui);
            return ui;
        }
       
	}
}
