// Stand-in for Rewired's RewiredStandaloneInputModule (Rewired.Integration.UnityUI): the input module on the scene's EventSystem
// that turns the Rewired players' UI actions into navigation for the selected object (move with repeat, submit, cancel).
// Pointers are the EventSystem stand-in's part (PointerDown/PointerMove/PointerUp/Click).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rewired.Integration.UnityUI
{
    [RequireComponent(typeof(EventSystem))]
    public class RewiredStandaloneInputModule : UIBehaviour
    {
        [SerializeField] private int[] rewiredPlayerIds = { 0 };
        [SerializeField] private string m_HorizontalAxis = "UIHorizontal";
        [SerializeField] private string m_VerticalAxis = "UIVertical";
        [SerializeField] private string m_SubmitButton = "UISubmit";
        [SerializeField] private string m_CancelButton = "UICancel";
        [SerializeField] private float m_InputActionsPerSecond = 10f;
        [SerializeField] private float m_RepeatDelay = 0.5f;

        private float m_PrevActionTime;
        private Vector2 m_LastMoveVector;
        private int m_ConsecutiveMoveCount;

        private EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }

        // Unity's EventSystem.Update processes the current system's module once per frame.
        private void Update()
        {
            EventSystem es = eventSystem;
            if (es == null || !es.isActiveAndEnabled || EventSystem.current != es) return;
            Process(es);
        }

        private void Process(EventSystem es)
        {
            if (!es.sendNavigationEvents) return;
            // Selected objects get no update-selected event before navigation in this stub, unlike
            // Unity's and Rewired's standalone input modules, which send one first and skip move,
            // submit and cancel in a frame where it was used; here submit and cancel are tried
            // only when no move event was used.
            if (!SendMoveEventToSelectedObject(es)) SendSubmitEventToSelectedObject(es);
        }

        private List<Player> Players()
        {
            var list = new List<Player>();
            foreach (int id in rewiredPlayerIds) list.Add(ReInput.players.GetPlayer(id));
            return list;
        }

        private bool SendSubmitEventToSelectedObject(EventSystem es)
        {
            if (es.currentSelectedGameObject == null) return false;
            bool submit = false, cancel = false;
            foreach (Player p in Players())
            {
                if (!string.IsNullOrEmpty(m_SubmitButton) && ReInput.HasAction(m_SubmitButton) && p.GetButtonDown(m_SubmitButton)) submit = true;
                if (!string.IsNullOrEmpty(m_CancelButton) && ReInput.HasAction(m_CancelButton) && p.GetButtonDown(m_CancelButton)) cancel = true;
            }
            bool used = false;
            if (submit) used |= es.Submit();
            if (cancel) used |= es.Cancel();
            return used;
        }

        // The axes' sum over the players; a press on an axis this frame counts as a full step in its direction.
        private Vector2 GetRawMoveVector(out bool pressedThisFrame)
        {
            Vector2 move = Vector2.zero;
            pressedThisFrame = false;
            bool hasH = ReInput.HasAction(m_HorizontalAxis), hasV = ReInput.HasAction(m_VerticalAxis);
            foreach (Player p in Players())
            {
                if (hasH)
                {
                    bool down = p.GetButtonDown(m_HorizontalAxis), negDown = p.GetNegativeButtonDown(m_HorizontalAxis);
                    float x = p.GetAxis(m_HorizontalAxis);
                    if (down) x = 1f; else if (negDown) x = -1f;
                    pressedThisFrame |= down || negDown;
                    move.x += x;
                }
                if (hasV)
                {
                    bool down = p.GetButtonDown(m_VerticalAxis), negDown = p.GetNegativeButtonDown(m_VerticalAxis);
                    float y = p.GetAxis(m_VerticalAxis);
                    if (down) y = 1f; else if (negDown) y = -1f;
                    pressedThisFrame |= down || negDown;
                    move.y += y;
                }
            }
            return move;
        }

        private bool SendMoveEventToSelectedObject(EventSystem es)
        {
            float time = Time.unscaledTime;
            Vector2 movement = GetRawMoveVector(out bool pressed);
            if (Mathf.Approximately(movement.x, 0f) && Mathf.Approximately(movement.y, 0f))
            {
                m_ConsecutiveMoveCount = 0;
                return false;
            }
            bool similarDir = Vector2.Dot(movement, m_LastMoveVector) > 0f;
            bool allow = pressed;
            if (!allow)
            {
                if (similarDir && m_ConsecutiveMoveCount == 1) allow = time > m_PrevActionTime + m_RepeatDelay;
                else allow = time > m_PrevActionTime + 1f / m_InputActionsPerSecond;
            }
            if (!allow) return false;
            MoveDirection dir = DetermineMoveDirection(movement.x, movement.y, 0.6f);
            if (dir == MoveDirection.None) return false;
            bool used = es.Move(dir);
            if (!similarDir) m_ConsecutiveMoveCount = 0;
            m_ConsecutiveMoveCount++;
            m_PrevActionTime = time;
            m_LastMoveVector = movement;
            return used;
        }

        private static MoveDirection DetermineMoveDirection(float x, float y, float deadZone)
        {
            if (new Vector2(x, y).sqrMagnitude < deadZone * deadZone) return MoveDirection.None;
            if (Mathf.Abs(x) > Mathf.Abs(y)) return x > 0f ? MoveDirection.Right : MoveDirection.Left;
            return y > 0f ? MoveDirection.Up : MoveDirection.Down;
        }
    }
}
