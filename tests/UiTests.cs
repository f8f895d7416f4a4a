/*
 * Builds bare UI objects and drives them with PointerInput to check button clicks, toggle groups
 * and the order of drag-and-drop calls. Each test calls EngineLoop.Reset first; the drag test also
 * clears the shared EngineTests.Calls list that the two handler classes write to, so its order
 * check sees only its own calls.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The UI rules the menus rest on: what a click reaches, toggle groups, drag and drop order.
    /// </summary>
    public class UiTests
    {
        /// <summary>
        /// Records each drag phase with this object's name, so calls on different objects can be
        /// put in one order.
        /// </summary>
        public class Dragged : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
        {
            public void OnBeginDrag(PointerEventData e) => EngineTests.Calls.Add("begin " + name);
            public void OnDrag(PointerEventData e) => EngineTests.Calls.Add("drag " + name);
            public void OnEndDrag(PointerEventData e) => EngineTests.Calls.Add("end " + name);
        }

        public class Dropped : MonoBehaviour, IDropHandler
        {
            public void OnDrop(PointerEventData e) => EngineTests.Calls.Add("drop " + name);
        }

        /// <summary>
        /// The RectTransform is given when the object is made, so T sits on a UI object.
        /// </summary>
        static T Ui<T>(string name) where T : Component
        {
            return new GameObject(name, typeof(RectTransform)).AddComponent<T>();
        }

        [Fact]
        public void ButtonsClickOnlyWhenActiveAndInteractable()
        {
            EngineLoop.Reset();
            int clicks = 0;
            Button button = Ui<Button>("b");
            button.onClick.AddListener(() => clicks++);
            PointerInput.Click(button.gameObject);
            button.interactable = false;
            // Of the three clicks only the first counts: this one reaches a non-interactable
            // button and the next an inactive one, so clicks ends at 1.
            PointerInput.Click(button.gameObject);
            button.interactable = true;
            button.gameObject.SetActive(false);
            PointerInput.Click(button.gameObject);
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void TogglesOfOneGroupSwitchEachOtherOff()
        {
            EngineLoop.Reset();
            ToggleGroup group = Ui<ToggleGroup>("g");
            Toggle a = Ui<Toggle>("a"), b = Ui<Toggle>("b");
            a.group = group;
            b.group = group;
            PointerInput.Click(a.gameObject);
            // Turning b on switches a off through their shared group.
            PointerInput.Click(b.gameObject);
            Assert.False(a.isOn);
            Assert.True(b.isOn);
        }

        [Fact]
        public void DragCallsBeginDragDropThenEndOnTheRightObjects()
        {
            EngineLoop.Reset();
            EngineTests.Calls.Clear();
            Dragged card = Ui<Dragged>("card");
            Dropped slot = Ui<Dropped>("slot");
            PointerInput.Drag(card.gameObject, slot.gameObject);
            // The drop on the slot comes before the card's end call.
            Assert.Equal(new[] { "begin card", "drag card", "drop slot", "end card" }, EngineTests.Calls);
        }
    }
}
