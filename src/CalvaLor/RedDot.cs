/*
 * Keeps a tree of red-dot nodes whose shown state rolls up from children to parents. It also has a
 * manager that owns a lazily created root and builds the tree from config records. GenerateRedDot
 * finds a parent by ID and type through a depth-first search from the root, then attaches a new
 * node under it. Setting IsShown makes the parent recompute from its children, which can climb
 * further up. Each node whose value changes raises NotifyUpdate.
 */
using System.Collections.Generic;
using WelviVio;
using UnityEngine;

namespace CalvaLor
{
    /// <summary>
    /// 红点节点
    /// </summary>
    public class RedDot:ObservableObject
    {
        public const string NOTIFY_UPDATE_RED_DOT = "NotifyUpdateRedDot";
        public const int RED_DOT_TYPE_DEFAULT = 0;              //默认类型
        public const int RED_DOT_ID_ROOT = 0;                   //顶层节点ID
        private bool _IsShown;                                  //UI是否显示
        private List<RedDot> children = new List<RedDot>();     //子节点列表

        public RedDot(int id, int type = RED_DOT_TYPE_DEFAULT)
        {
            RedDotID = id;
            RedDotType = type;
        }

        /// <summary>
        /// id
        /// </summary>
        public int RedDotID { get; set; }

        /// <summary>
        /// id类型
        /// </summary>
        public int RedDotType { get; set; }

        /// <summary>
        /// 父节点
        /// </summary>
        public RedDot Parent { get; set; }

        public bool IsShown{
            get{
                return _IsShown;
            }
            set{
                // Only a real change propagates. The parent is recomputed before this node
                // notifies, so ancestors notify before this node does. The upward chain stops at
                // the first ancestor whose value stays the same.
                if(_IsShown!=value){
                    _IsShown = value;
                    if (Parent != null){
                        Parent.Update();
                    }
                    NotifyUpdate(NOTIFY_UPDATE_RED_DOT, this);
                }
            }
        }

		public void Update()
        {
            // The root (ID 0, default type) is exempt and keeps whatever IsShown holds. Every
            // other node becomes shown when at least one direct child is shown, so a node with no
            // children is set hidden.
            if (RedDotID != RED_DOT_ID_ROOT || RedDotType != RED_DOT_TYPE_DEFAULT)
            {
                IsShown = children.Exists(o => o.IsShown);
            }
        }

        /// <summary>
        /// 遍历节点查找
        /// </summary>
        public RedDot SearchRedDotRecursion(int id, int type)
		{
			// Pre-order search: this node is tested before its children, and the first match in
			// child order wins. It returns null when no node in this subtree has the ID and type.
			RedDot ret = null;

			if (this.RedDotID == id && this.RedDotType == type)
			{
				ret = this;
			}
			else if(children.Count > 0)
			{
				foreach(RedDot red in children)
				{
					if((ret = red.SearchRedDotRecursion(id, type)) != null)
					{
						break;
					}
				}
			}

			return ret;
		}

        /// <summary>
        /// 增加子节点
        /// </summary>
        public void AddChild(RedDot child)
        {
            if(child == null)
            {
                return;
            }
            // Duplicates are judged by ID and type among direct children only, so the same pair
            // may still exist elsewhere in the tree. This method does not set the child's Parent;
            // GenerateRedDot does that.
            if (children.Find((RedDot redot) => redot.RedDotID == child.RedDotID && redot.RedDotType == child.RedDotType) == null)
            {
                children.Add(child);
            }
            else
            {
                Diagnostic.Warn("addChild child " + child.RedDotID + " is exsit");
            }
        }

        /// <summary>
        /// 删除子节点
        /// </summary>
        public void DeleteChild(int id)
        {
            // Matches on ID alone, so children of every type with this ID are removed; this node
            // then recomputes from the children left.
            children.RemoveAll(child => child.RedDotID == id);
            Update();
        }

        /// <summary>
        /// 删除所有子节点
        /// </summary>
        public void DeleteChildren()
        {
            // Clears descendants bottom-up before emptying this list, so the whole subtree under
            // this node is detached.
            foreach(RedDot red in children)
            {
                if(red != null)
                {
                    red.DeleteChildren();
                }
            }

            children.Clear();
        }
    }

    /// <summary>
    /// 红点数据
    /// </summary>
    public class RedDotInfo
    {
        public int id;
        public int type;
        public int parentID;
        public int parentType;

        public RedDotInfo(int _id, int _type, int _parentID, int _parentType)
        {
            id = _id;
            type = _type;
            parentID = _parentID;
            parentType = _parentType;
        }
    }

    /// <summary>
    /// 红点管理类
    /// </summary>
    public class RedDotMgr:TKObject
    {
        private static RedDotMgr _Instance = null;
        private RedDot redDotRoot;                  //主顶层节点

        public static RedDotMgr Instance
        {
            get
            {
                // Created on first access. After Dispose clears the static reference, the next
                // access builds a fresh manager with a new empty tree.
                if(_Instance==null){
                    _Instance = new RedDotMgr();
                }
                return _Instance;
            }
        }
        public RedDotMgr()
        {
            // ID 0 with the default type matches the root exemption in RedDot.Update.
            redDotRoot = new RedDot(0);
        }
        
        public virtual void Dispose()
        {
            _Instance = null;
        }

        /// <summary>
        /// 获取从顶层遍历获取红点
        /// </summary>
        public RedDot GetRedDotByIDAndType(int id, int type = RedDot.RED_DOT_TYPE_DEFAULT)
		{
			RedDot search = redDotRoot.SearchRedDotRecursion(id, type);

			return search;
		}
        

        /// <summary>
        /// 自动生成红点树
        /// </summary>
        public void InitRedDotTree(List<RedDotInfo> all_reddot_configs)
        {
            // Configs are applied in list order and a parent must already exist, so parents have
            // to come first. With (5,0,0,0) then (6,0,5,0), node 5 goes under the root and 6 under
            // 5. In the reverse order, node 6 finds no parent and is dropped.
            for(int i=0;i<all_reddot_configs.Count;i++)
            {
                GenerateRedDot(all_reddot_configs[i].id, all_reddot_configs[i].type,
                    all_reddot_configs[i].parentID, all_reddot_configs[i].parentType);
            }
        }

        /// <summary>
        /// 增加红点
        /// </summary>
        public RedDot GenerateRedDot(int id, int type, int parentID, int parentType)
        {
            RedDot ret = null;

            // Returns null without creating anything when no node with parentID and parentType is
            // in the tree yet.
            var parent = GetRedDotByIDAndType(parentID, parentType);

            if (parent != null)
            {
                ret = new RedDot(id, type);
            }

            if (ret != null && parent != null)
            {
                ret.Parent = parent;
                parent.AddChild(ret);
            }

            return ret;
        }
    }
}
