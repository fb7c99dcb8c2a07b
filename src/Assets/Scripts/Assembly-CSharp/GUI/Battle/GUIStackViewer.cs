/*
 * Keeps a scrollable list of unit-stack views under unitListRoot, one GUIUnitStack child per
 * entry, and is the only place most queries read from, since they walk those children each time
 * instead of holding a separate model. Views are created from a prefab through addUnit or
 * addStack, which wire their click and drag callbacks back into this viewer. The viewer also acts
 * as a drop target: pointer enter checks the dragged view against the accepted domains, and the
 * alpha of dropAcceptedImage then records whether a drop is allowed. OnDrop moves the view here
 * and rewires its callbacks. Rebuilds such as sorting go through reset followed by addUnit.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.EventSystems;

public class GUIStackViewer : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IDropHandler {

  public RectTransform unitListRoot;

  public Button unitStackListNext;

  public Button unitStackListPrevious;

  public Transform dragOutReparent;

  public Image dropAcceptedImage;

  public GameObject noUnitWarning;

  /// <summary>
  /// Once the child count is above this value, update shows the next and previous buttons. With the
  /// default of 6, seven views show them and six hide them.
  /// </summary>
  public int maxVisibleItems = 6;

  /// <summary>
  /// addStack makes each view interactable when this or multiSelectionAllowed is set.
  /// </summary>
  public bool selectionAllowed = true;

  public bool dropAllowed = true;

  public CommonDelegates.UnitGUIStackDelegate onUnitClicked;

  public CommonDelegates.UnitGUIStackDelegate onUnitClickedAlt;

  public CommonDelegates.UnitGUIStackEventDelegate onUnitsBeginDrag;

  public CommonDelegates.UnitGUIStackEventDelegate onUnitsDrag;

  public CommonDelegates.UnitGUIStackEventDelegate onUnitsEndDrag;

  public CommonDelegates.UnitStackEventDelegate onUnitsDraggedDropped;

  public CommonDelegates.UnitStackEventDelegate onUnitsDraggedEnter;

  public CommonDelegates.UnitStackEventDelegate onUnitsDraggedExit;

  /// <summary>
  /// Domains a dragged stack may match to be dropped here. It stays null until
  /// addAcceptedUnitDomain is first called, and until then canBeDropped rejects every drag.
  /// </summary>
  protected List<DomainType> pAcceptedDomains;

  public ScrollRect scrollRect;

  /// <summary>
  /// In multi-selection mode views become highlightable, and stackHighlighted and
  /// stackViewHighlighted collect them.
  /// </summary>
  public bool multiSelectionAllowed;

  /// <summary>
  /// The view clicked most recently. onUnitClickedLocal uses it to clear the previous selection, so
  /// at most one view stays selected through this path.
  /// </summary>
  protected GUIUnitStack pLastSelected;

  protected bool pDropValid {
    get;
    set;
  }

  /// <summary>
  /// Queues every child view for destruction, last index first, then scrolls the list back to x = 0
  /// while keeping its y and z.
  /// </summary>
  public void reset() {
    if (unitListRoot == null) {
      return;
    }
    for (int i = unitListRoot.childCount - 1; i >= 0; i--) {
      Destroy(unitListRoot.GetChild(i).gameObject);
    }
    Vector3 v = unitListRoot.anchoredPosition;
    unitListRoot.anchoredPosition = new Vector3(0f, v.y, v.z);
  }

  /// <summary>
  /// Returns the first view whose stack yields a non-null entry for the unit's id, or null if there
  /// is none. Views with a null or empty stack are skipped.
  /// </summary>
  public GUIUnitStack getUnitView(Unit unit) {
    if (unit == null) {
      return null;
    }
    GUIUnitStack unitView = null;
    for (int i = 0, count = unitListRoot.childCount; i < count; i++) {
      unitView = unitListRoot.GetChild(i).GetComponent<GUIUnitStack>();
      if (!Util.isNullOrEmpty(unitView.stack)) {
        if (unitView.stack[unit.id] != null) {
          return unitView;
        }
      }
    }
    return null;
  }

  /// <summary>
  /// Children whose stack is null or empty are left out, so the result can be shorter than count.
  /// </summary>
  public List<GUIUnitStack> getUnitsView() {
    GUIUnitStack unitView = null;
    List<GUIUnitStack> viewList = new List<GUIUnitStack>();
    for (int i = 0, count = unitListRoot.childCount; i < count; i++) {
      unitView = unitListRoot.GetChild(i).GetComponent<GUIUnitStack>();
      if (!Util.isNullOrEmpty(unitView.stack)) {
        viewList.Add(unitView);
      }
    }
    return viewList;
  }

  /// <summary>
  /// Counts raw children, including ones without a stack. update uses this count for the nav
  /// buttons and the empty warning.
  /// </summary>
  public int count {
    get {
      if (unitListRoot == null) {
        return 0;
      } else {
        return unitListRoot.childCount;
      }
    }
  }

  /// <summary>
  /// Merges the stacks of all views into one new UnitStack, in child order, and skips children with
  /// no view or no stack.
  /// </summary>
  public UnitStack stack() {
    GUIUnitStack unitView = null;
    UnitStack result = new UnitStack();
    for (int i = 0, count = unitListRoot.childCount; i < count; i++) {
      unitView = unitListRoot.GetChild(i).GetComponent<GUIUnitStack>();
      if (unitView == null) {
        continue;
      }
      if (unitView.stack == null) {
        continue;
      }
      result.AddStack(unitView.stack);
    }
    return result;
  }

  /// <summary>
  /// Returns the last clicked view's stack only while that view still reports itself selected.
  /// Otherwise it returns null.
  /// </summary>
  public UnitStack stackSelected {
    get {
      if (pLastSelected == null) {
        return null;
      }
      if (pLastSelected.selected) {
        return pLastSelected.stack;
      } else {
        return null;
      }
    }
  }

  /// <summary>
  /// Same walk as stack, but it keeps only views that are highlighted and hold a non-empty stack.
  /// </summary>
  public UnitStack stackHighlighted() {
    GUIUnitStack unitView = null;
    UnitStack result = new UnitStack();
    for (int i = 0, count = unitListRoot.childCount; i < count; i++) {
      unitView = unitListRoot.GetChild(i).GetComponent<GUIUnitStack>();
      if (unitView == null) {
        continue;
      }
      if (Util.isNullOrEmpty(unitView.stack)) {
        continue;
      }
      if (!unitView.highlighted) {
        continue;
      }
      result.AddStack(unitView.stack);
    }
    return result;
  }

  public List<GUIUnitStack> stackViewHighlighted() {
    GUIUnitStack unitView = null;
    List<GUIUnitStack> result = new List<GUIUnitStack>();
    for (int i = 0, count = unitListRoot.childCount; i < count; i++) {
      unitView = unitListRoot.GetChild(i).GetComponent<GUIUnitStack>();
      if (unitView == null) {
        continue;
      }
      if (Util.isNullOrEmpty(unitView.stack)) {
        continue;
      }
      if (!unitView.highlighted) {
        continue;
      }
      result.Add(unitView);
    }
    return result;
  }

  /// <summary>
  /// Builds one view for a single unit from the GUIUnitStack prefab. If the prefab has no
  /// GUIUnitStack, addStack receives null and ignores it.
  /// </summary>
  public GUIUnitStack addUnit(Unit unit, Transform dragOutReparent = null) {
    if (unitListRoot == null) {
      return null;
    }
    GameObject prefab = AssetManager.Instance.loadPrefab(PathGameData.PrefabsGUIUnitStackPath, false);
    if (prefab == null) {
      return null;
    }

    GUIUnitStack stackView = prefab.GetComponent<GUIUnitStack>();
    if (stackView != null) {
      stackView.setStack(unit);
    }
    addStack(stackView);
    return stackView;
  }

  /// <summary>
  /// Adds one view per unit, not one for the whole stack. Unless appendUnits is set, the current
  /// views are cleared first.
  /// </summary>
  public void addUnit(UnitStack unitStack, Transform dragOutReparent = null, bool appendUnits = false) {
    if (unitStack == null) {
      return;
    }
    if (!appendUnits) {
      reset();
    }
    for (int i = 0, count = unitStack.count; i < count; i++) {
      addUnit(unitStack[i], dragOutReparent);
    }
  }

  public GUIUnitStack addStack(UnitStack stack) {
    if (stack == null || unitListRoot == null) {
      return null;
    }
    GameObject prefab = AssetManager.Instance.loadPrefab(PathGameData.PrefabsGUIUnitStackPath, false);
    if (prefab == null) {
      return null;
    }

    GUIUnitStack stackView = prefab.GetComponent<GUIUnitStack>();
    if (stackView == null) {
      Destroy(prefab);
      return null;
    }

    stackView.setStack(stack);
    addStack(stackView);
    return stackView;
  }

  public void addStack(GUIUnitStack stack) {
    if (stack == null || unitListRoot == null) {
      return;
    }

    // Clicks go through local handlers so selection state is tracked here before the public
    // delegates fire. Drag events are passed to the public delegates directly.
    stack.onClickStackCallback = onUnitClickedLocal;
    stack.onClickStackAltCallback = onUnitClickedAltLocal;
    stack.onBeginDraggedCallback = onUnitsBeginDrag;
    stack.onDraggedCallback = onUnitsDrag;
    stack.onEndDraggedCallback = onUnitsEndDrag;
    stack.setInteractable(multiSelectionAllowed || selectionAllowed);
    stack.highlightable = multiSelectionAllowed;
    stack.transform.SetParent(unitListRoot, false);
  }

  /// <summary>
  /// Enables or disables only the views whose stack is of the given category. Other views keep
  /// their state.
  /// </summary>
  public void setCategoryEnabled(bool state, UnitCategoryType category) {
    GUIUnitStack unitView = null;
    for (int i = 0, count = unitListRoot.childCount; i < count; i++) {
      unitView = unitListRoot.GetChild(i).GetComponent<GUIUnitStack>();
      if (unitView == null) {
        continue;
      }
      if (unitView.stack == null) {
        continue;
      }
      if (!unitView.stack.isCategory(category)) {
        continue;
      }
      unitView.setEnabled(state);
    }
  }

  /// <summary>
  /// Sorts the views by price and then rebuilds the list in that order. For example, prices 30, 10
  /// and 20 become 10, 20, 30 when cheaperFirst is set and 30, 20, 10 otherwise.
  /// </summary>
  public void sortByPrice(bool cheaperFirst = true) {
    List<GUIUnitStack> tmp = getUnitsView();
    if (tmp == null) {
      return;
    }
    GUIUnitStack[] array = tmp.ToArray();
    Array.Sort(array, delegate (GUIUnitStack x, GUIUnitStack y) {
      if (cheaperFirst) {
        return x.price().CompareTo(y.price());
      } else {
        return y.price().CompareTo(x.price());
      }
    });

    updateStack(array);
  }

  /// <summary>
  /// Destroys every view whose stack contains the given stack. Walking from the last child keeps
  /// the unvisited indices valid if destroying a view detaches it right away.
  /// </summary>
  public void removeStack(UnitStack stack) {
    GUIUnitStack stackView = null;
    for (int i = unitListRoot.childCount - 1; i >= 0; i--) {
      stackView = unitListRoot.GetChild(i).GetComponent<GUIUnitStack>();
      if (stackView == null) {
        continue;
      }
      if (Util.isNullOrEmpty(stackView.stack)) {
        continue;
      }
      if (!stackView.stack.contains(stack)) {
        continue;
      }
      stackView.destroy();
    }
  }

  public void removeStack(GUIUnitStack stack) {
    if (stack == null) {
      return;
    }
    removeStack(stack.stack);
  }

  /// <summary>
  /// The stacks are copied into newStack before reset, because reset destroys the very views passed
  /// in. Afterwards each unit is rebuilt as its own view in array order.
  /// </summary>
  public void updateStack(GUIUnitStack[] stacks) {
    if (stacks == null) {
      return;
    }
    UnitStack newStack = new UnitStack();
    for (int j = 0, count = stacks.Length; j < count; j++) {
      newStack.AddStack(stacks[j].stack);
    }
    reset();
    addUnit(newStack, null, false);
  }

  public void updateUnitViews() {
    GUIUnitStack unitView = null;
    for (int i = 0, count = unitListRoot.childCount; i < count; i++) {
      unitView = unitListRoot.GetChild(i).GetComponent<GUIUnitStack>();
      if (unitView == null) {
        continue;
      }
      unitView.update();
    }
  }

  /// <summary>
  /// Acts only when the state actually changes. Disabling blocks interaction and dims the
  /// CanvasGroup to half alpha, while enabling restores full alpha. Both then refresh the buttons
  /// and the empty warning.
  /// </summary>
  public void enable(bool state) {
    if (state && !enabled) {
      enabled = state;
      CanvasGroup pGroup = GetComponent<CanvasGroup>();
      if (pGroup != null) {
        pGroup.interactable = state;
        pGroup.alpha = 1f;
      }
      update();
    } else if (!state && enabled) {
      enabled = state;
      CanvasGroup pGroup = GetComponent<CanvasGroup>();
      if (pGroup != null) {
        pGroup.interactable = state;
        pGroup.alpha = 0.5f;
      }
      update();
    }
  }

  /// <summary>
  /// Accepts the stack if, for at least one accepted domain, every unit in the stack has that
  /// domain. A null stack or an empty domain list is rejected.
  /// </summary>
  public bool canBeDropped(GUIUnitStack stackView) {
    UnitStack stack = stackView.stack;
    if (stack != null && pAcceptedDomains != null) {
      for (int i = 0, count = pAcceptedDomains.Count; i < count; i++) {
        if (stack.allUnitsHaveDomain(pAcceptedDomains[i])) {
          return true;
        }
      }
    }

    return false;
  }

  /// <summary>
  /// Fades the highlight to 0.25 alpha to accept a drop, or to 0 to refuse it, over 0.4 seconds.
  /// </summary>
  protected void setDropAccepted(bool state) {
    if (dropAcceptedImage == null) {
      return;
    }
    dropAcceptedImage.DOFade(state ? 0.25f : 0f, 0.4f);
  }

  /// <summary>
  /// The image's alpha is the accept flag. During a fade-out it still counts as accepted until the
  /// alpha reaches 0.
  /// </summary>
  protected bool dropAccepted() {
    if (dropAcceptedImage == null || !dropAllowed) {
      return false;
    }
    return dropAcceptedImage.color.a > 0f;
  }

  public void addAcceptedUnitDomain(DomainType type) {
    if (pAcceptedDomains == null) {
      pAcceptedDomains = new List<DomainType>();
    }
    if (pAcceptedDomains.Contains(type)) {
      return;
    }
    pAcceptedDomains.Add(type);
  }

  /// <summary>
  /// Nav buttons appear only when there are more views than maxVisibleItems. The warning shows only
  /// when there are no children at all.
  /// </summary>
  protected void update() {
    int count = this.count;
    if (count > maxVisibleItems) {
      if (unitStackListNext != null) {
        unitStackListNext.gameObject.SetActive(true);
      }
      if (unitStackListPrevious != null) {
        unitStackListPrevious.gameObject.SetActive(true);
      }
    } else {
      if (unitStackListNext != null) {
        unitStackListNext.gameObject.SetActive(false);
      }
      if (unitStackListPrevious != null) {
        unitStackListPrevious.gameObject.SetActive(false);
      }
    }

    if (noUnitWarning != null) {
      noUnitWarning.SetActive(count == 0);
    }
  }

  public void OnPointerEnter(PointerEventData eventData) {
    if (!dropAllowed) {
      return;
    }
    // Only an active drag that carries a GUIUnitStack changes the drop highlight. A plain hover
    // leaves it as it is.
    if (eventData.dragging) {
      GUIUnitStack pStackView = eventData.pointerDrag.GetComponent<GUIUnitStack>();

      if (pStackView != null) {
        setDropAccepted(canBeDropped(pStackView));
      }
    }
  }

  public void OnPointerExit(PointerEventData eventData) {
    if (dropAccepted()) {
      setDropAccepted(false);
    }
  }

  public void OnDrop(PointerEventData eventData) {
    if (!dropAccepted()) {
      return;
    }
    // The source viewer is refreshed through the view's originalParent. The view is then moved
    // under this list and its callbacks are rewired, so later clicks and drags report to this
    // viewer.
    GUIUnitStack unitView = eventData.pointerDrag.GetComponent<GUIUnitStack>();

    if (unitView != null) {
      Transform origPar = unitView.originalParent;
      if (origPar != null) {
        GUIStackViewer stackViewer = origPar.GetComponent<GUIStackViewer>();
        if (stackViewer != null) {
          stackViewer.update();
        }
      }
      unitView.setParent(unitListRoot, false);
      unitView.onClickStackCallback = onUnitClickedLocal;
      unitView.onClickStackAltCallback = onUnitClickedAltLocal;
      unitView.onBeginDraggedCallback = onUnitsBeginDrag;
      unitView.onDraggedCallback = onUnitsDrag;
      unitView.onEndDraggedCallback = onUnitsEndDrag;
    }
    update();
  }

  /// <summary>
  /// Deselects the previously clicked view when a different one is clicked, then records the new
  /// one before notifying listeners.
  /// </summary>
  protected void onUnitClickedLocal(GUIUnitStack unit, PointerEventData eventData) {
    if (pLastSelected != null && pLastSelected != unit) {
      pLastSelected.selected = false;
    }
    pLastSelected = unit;
    if (onUnitClicked != null) {
      onUnitClicked(unit);
    }
  }

  protected void onUnitClickedAltLocal(GUIUnitStack unit, PointerEventData eventData) {
    if (onUnitClickedAlt != null) {
      onUnitClickedAlt(unit);
    }
  }

  protected void onBeginDragUnits(GUIUnitStack unit, PointerEventData data) {
    if (onUnitsBeginDrag != null) {
      onUnitsBeginDrag(unit, data);
    }
  }

  protected void onDragUnits(GUIUnitStack unit, PointerEventData data) {
    if (onUnitsDrag != null) {
      onUnitsDrag(unit, data);
    }
  }

  protected void onEndDragUnits(GUIUnitStack unit, PointerEventData data) {
    if (onUnitsEndDrag != null) {
      onUnitsEndDrag(unit, data);
    }
  }
}
