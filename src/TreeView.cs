using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Window docked on the left that lists the parts of the model as a foldable tree. A row click
/// selects the part (Ctrl adds it to the selection), the eye toggle hides or shows it. The view
/// mirrors the 3D selection, the animation selection and the hidden state of the parts.
/// </summary>
public class TreeView : AbstractWindowView
{
	#region Node
	/// <summary>
	/// State of one part in the tree; the row is created the first time the node is shown.
	/// </summary>
	private class TreeViewNode
	{
		public Object3DElement Element;
		public TreeViewNode Parent;
		public List<TreeViewNode> Children = new List<TreeViewNode>();
		public int Depth;
		public bool IsFolded = true;
		public bool IsSelected;
		public bool IsAnimationSelected;
		public TreeViewNodeView Row;
	}
	#endregion

	#region Attributes
	[SerializeField]
	private GameObject _windowContent;
	[SerializeField]
	private RectTransform _nodesContainer;
	[SerializeField]
	private GameObject _nodePrefab;
	[SerializeField]
	private RectTransform _deplierReplier;
	[SerializeField]
	private TMP_InputField _isolationInputField;

	private Object3DList _objects3D;
	private List<TreeViewNode> _rootNodes = new List<TreeViewNode>();
	/// <summary>
	/// All nodes in display order (depth first).
	/// </summary>
	private List<TreeViewNode> _nodes = new List<TreeViewNode>();
	private Dictionary<Object3DElement, TreeViewNode> _nodeByElement = new Dictionary<Object3DElement, TreeViewNode>();
	private Dictionary<GameObject, TreeViewNode> _nodeByGameObject = new Dictionary<GameObject, TreeViewNode>();
	private string _nameFilter = "#name#";
	/// <summary>
	/// The first (initial) open state does not move the other widgets: the views lay them out
	/// when they start.
	/// </summary>
	private bool _isStarted = false;
	#endregion

	#region Properties
	/// <summary>
	/// Width of the fold/unfold handle that stays on screen when the window is closed.
	/// </summary>
	public float WidthDeplierReplier { get { return _deplierReplier.rect.width; } }
	#endregion

	#region Window
	protected override void Start()
	{
		base.Start();
		Init();
		_isStarted = true;
	}

	public override void OnClickOpenWindow()
	{
		base.OnClickOpenWindow();
		SetContentActive(true);
		OnWindowSizeChanged();
	}

	public override void OnClickCloseWindow()
	{
		base.OnClickCloseWindow();
		SetContentActive(false);
		OnWindowSizeChanged();
	}

	/// <summary>
	/// The window covers the left of the screen: its width when open, plus the handle.
	/// </summary>
	public bool IsInsideTreeView(Vector2 position)
	{
		float scale = transform.lossyScale.x;
		float width = ((_isOpen ? WidthWindow : 0f) + WidthDeplierReplier) * scale;
		return position.x >= 0f && position.x <= width && position.y >= 0f && position.y <= Screen.height;
	}

	public void Delete()
	{
		ClearNodes();
		Destroy(gameObject);
	}

	public void ResetInputFieldIsolation()
	{
		_isolationInputField.Set(string.Empty, false);
	}
	#endregion

	#region Tree
	/// <summary>
	/// Builds the tree of the parts, or only refreshes the rows when the list is the one already
	/// shown.
	/// </summary>
	public void CreateOrUpdateTree(Object3DList objects3D)
	{
		if (objects3D != _objects3D || _nodes.Count == 0)
		{
			_objects3D = objects3D;
			BuildNodes();
		}

		UpDateTreeView();
	}

	public void UpDateTreeView()
	{
		foreach (TreeViewNode node in _nodes)
		{
			UpdateRow(node);
		}
	}

	/// <summary>
	/// Refreshes the shown state of the parts (hidden or shown), e.g. after a visibility or
	/// material change.
	/// </summary>
	public void SetTreeViewNodeState()
	{
		foreach (TreeViewNode node in _nodes)
		{
			if (node.Row != null)
			{
				node.Row.SetVisibleState(!node.Element.IsMasked());
			}
		}
	}

	/// <summary>
	/// "#name#" in the filter is replaced by the part name.
	/// </summary>
	public void UpdateTreeViewNodeNameWithFilter(string filter)
	{
		_nameFilter = string.IsNullOrEmpty(filter) ? "#name#" : filter;
		foreach (TreeViewNode node in _nodes)
		{
			if (node.Row != null)
			{
				node.Row.SetName(GetNodeName(node));
			}
		}
	}

	/// <summary>
	/// Folds (true) or unfolds (false) every node.
	/// </summary>
	public void FoldUpTreeListView(bool foldUp)
	{
		foreach (TreeViewNode node in _nodes)
		{
			node.IsFolded = foldUp;
		}
		UpDateTreeView();
	}
	#endregion

	#region Selection
	/// <summary>
	/// Highlights the part and unfolds its parents so its row is shown.
	/// </summary>
	public void SelectTreeViewNode(Object3DElement element)
	{
		TreeViewNode node = GetNode(element);
		if (node != null)
		{
			node.IsSelected = true;
			ShowNode(node);
		}
	}

	public void SelectAnimationTreeViewNode(Object3DElement element)
	{
		TreeViewNode node = GetNode(element);
		if (node != null)
		{
			node.IsAnimationSelected = true;
			ShowNode(node);
		}
	}

	public void DeSelectAllTreeViewNode()
	{
		foreach (TreeViewNode node in _nodes)
		{
			node.IsSelected = false;
			node.Row?.SetSelected(false);
		}
	}

	public void DeSelectAllAnimationTreeViewNode()
	{
		foreach (TreeViewNode node in _nodes)
		{
			node.IsAnimationSelected = false;
			node.Row?.SetAnimationSelected(false);
		}
	}
	#endregion

	#region Private Methods
	/// <summary>
	/// The rows container is switched too, in case it is not under the window content.
	/// </summary>
	private void SetContentActive(bool isActive)
	{
		_windowContent.SetActive(isActive);
		_nodesContainer.gameObject.SetActive(isActive);
	}

	private void ClearNodes()
	{
		foreach (TreeViewNode node in _nodes)
		{
			if (node.Row != null)
			{
				Destroy(node.Row.gameObject);
			}
		}
		_rootNodes.Clear();
		_nodes.Clear();
		_nodeByElement.Clear();
		_nodeByGameObject.Clear();
	}

	private void BuildNodes()
	{
		ClearNodes();
		if (_objects3D == null)
		{
			return;
		}

		List<Object3DElement> elements = _objects3D.GetObject3DElements();
		foreach (Object3DElement element in elements)
		{
			TreeViewNode node = new TreeViewNode();
			node.Element = element;
			_nodeByElement[element] = node;
			GameObject go = element.GetGameObject();
			if (go != null && !_nodeByGameObject.ContainsKey(go))
			{
				_nodeByGameObject[go] = node;
			}
		}

		foreach (Object3DElement element in elements)
		{
			TreeViewNode node = _nodeByElement[element];
			TreeViewNode parent;
			if (element.m_parent != null && _nodeByElement.TryGetValue(element.m_parent, out parent))
			{
				node.Parent = parent;
				parent.Children.Add(node);
			}
			else
			{
				_rootNodes.Add(node);
			}
		}

		foreach (TreeViewNode root in _rootNodes)
		{
			AddInDisplayOrder(root, 0);
		}
	}

	private void AddInDisplayOrder(TreeViewNode node, int depth)
	{
		node.Depth = depth;
		_nodes.Add(node);
		foreach (TreeViewNode child in node.Children)
		{
			AddInDisplayOrder(child, depth + 1);
		}
	}

	private TreeViewNode GetNode(Object3DElement element)
	{
		if (element == null)
		{
			return null;
		}

		TreeViewNode node;
		if (_nodeByElement.TryGetValue(element, out node))
		{
			return node;
		}

		GameObject go = element.GetGameObject();
		if (go != null && _nodeByGameObject.TryGetValue(go, out node))
		{
			return node;
		}

		return null;
	}

	private bool IsNodeShown(TreeViewNode node)
	{
		for (TreeViewNode parent = node.Parent; parent != null; parent = parent.Parent)
		{
			if (parent.IsFolded)
			{
				return false;
			}
		}
		return true;
	}

	private void ShowNode(TreeViewNode node)
	{
		for (TreeViewNode parent = node.Parent; parent != null; parent = parent.Parent)
		{
			parent.IsFolded = false;
		}
		UpDateTreeView();
	}

	/// <summary>
	/// Creates the row of a shown node on first need, in display order, and shows its state.
	/// </summary>
	private void UpdateRow(TreeViewNode node)
	{
		bool isShown = IsNodeShown(node);
		if (node.Row == null)
		{
			if (!isShown)
			{
				return;
			}
			CreateRow(node);
		}

		node.Row.gameObject.SetActive(isShown);
		node.Row.SetName(GetNodeName(node));
		node.Row.SetFoldState(node.Children.Count > 0, node.IsFolded);
		node.Row.SetVisibleState(!node.Element.IsMasked());
		node.Row.SetSelected(node.IsSelected);
		node.Row.SetAnimationSelected(node.IsAnimationSelected);
	}

	private void CreateRow(TreeViewNode node)
	{
		node.Row = Instantiate(_nodePrefab, _nodesContainer).GetComponent<TreeViewNodeView>();
		node.Row.gameObject.name = "Node" + node.Element.GetName();
		node.Row.Init(node.Depth, () => OnClickNode(node), () => OnClickFoldNode(node), (bool isVisible) => OnNodeVisibilityChanged(node, isVisible));

		// Keeps the rows in display order under the container.
		int siblingIndex = 0;
		foreach (TreeViewNode other in _nodes)
		{
			if (other == node)
			{
				break;
			}
			if (other.Row != null)
			{
				siblingIndex++;
			}
		}
		node.Row.transform.SetSiblingIndex(siblingIndex);
	}

	private string GetNodeName(TreeViewNode node)
	{
		return _nameFilter.Replace("#name#", node.Element.GetName());
	}

	private void OnClickNode(TreeViewNode node)
	{
		if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
		{
			AbstractControler.AbstractInstance.AddObjectToSelection(node.Element);
		}
		else
		{
			AbstractControler.AbstractInstance.DeselectAllSelectedAndSelectObjects(node.Element);
		}

		AbstractControler.AbstractInstance.ReloadVirtualSelectedObject();
		AbstractControler.AbstractInstance.SelectItemInTreeView();
	}

	private void OnClickFoldNode(TreeViewNode node)
	{
		node.IsFolded = !node.IsFolded;
		UpDateTreeView();
	}

	/// <summary>
	/// The toggle shows "visible": off hides the part.
	/// </summary>
	private void OnNodeVisibilityChanged(TreeViewNode node, bool isVisible)
	{
		node.Element.SetMasked(!isVisible);
		SetTreeViewNodeState();
	}

	/// <summary>
	/// Opening or closing changes the free width of the 3D view and the widgets placed along the
	/// tree view.
	/// </summary>
	private void OnWindowSizeChanged()
	{
		AbstractView view = AbstractView.AbstractInstance;
		if (!_isStarted || view == null)
		{
			return;
		}

		view.ResizeTreeView();
		view.ResizeCamera();
		if (AbstractControler.IsExternalViewerMode)
		{
			ViewExternalViewer externalViewerView = (ViewExternalViewer)view;
			externalViewerView.ResizeControlSandboxFooter();
			externalViewerView.MoveMinimalMenuWithTreeView();
			externalViewerView.MoveExitIsolationButtonWithTreeView();
		}
	}
	#endregion
}
