/*
 * Drives an expandable button menu. A tap on the main round button slides two hidden sub-buttons
 * out from its position to two points on its right, and a second tap slides them back and hides
 * them. The automaton gets three event banks: touch and basic-event banks from components on this
 * object, and a message-passing bank made here. Buttons report a press by invoking
 * GenericMessageDelegate2 with "expand" and the pressed button's Clickable. The resting states
 * Compressed and Expanded react only when that Clickable belongs to the main button. The
 * transition states Expansion and Compression animate on the update delegate for 0.3 s and then
 * switch to the next resting state.
 */
using UnityEngine;
using System.Collections;
public class testAutomataGUI : MonoBehaviour {
	/// <summary>
	/// Indices 0 to 2 are used: 0 for the main button and 1 and 2 for the sub-buttons. Each clicked
	/// texture is shown while its button is pressed.
	/// </summary>
	public Texture[] buttons;
    public Texture[] clicked;
    TestAutomata automata;
	void Start () {
        AutomataBankBasicTouches bankClickable = GetComponent<AutomataBankBasicTouches>();
        AutomataBankMessagePassing messagePassing = new AutomataBankMessagePassing(null);
        AutomataBankBasicEvents transitionBank = GetComponent<AutomataBankBasicEvents>();
        ArrayList banks = new ArrayList();
        banks.Add(bankClickable);
        banks.Add(messagePassing);
        banks.Add(transitionBank);
        // Each consumer finds a bank by its type, so the order of the banks does not matter.
        automata = new TestAutomata(banks,transform,buttons,clicked);
        automata.Create();
        automata.Play();
	}

    private class TestAutomata : Automata
    {
        
        Transform transform;
        Texture[] buttons, clicked;
        RoundButton button, sb1, sb2;
        public TestAutomata(ArrayList banks,Transform tr,Texture[] b,Texture[] c):base(banks)
        {
            transform = tr;
            buttons = b;
            clicked = c;
        }

        public override void OnCreate()
        {
            // The buttons must exist before the states are built, because the TransitionState
            // constructor copies these fields.
            button = new RoundButton(transform, eventBanks, buttons[0],clicked[0]);
            // Positions are fractions of the screen. Clickable.clickablePoint scales center by
            // Screen.width and Screen.height.
            button.setPosition(new Vector2(0.1f, 0.8f));
            sb1 = new RoundButton(transform, eventBanks, buttons[1], clicked[1]);
            sb2 = new RoundButton(transform, eventBanks, buttons[2], clicked[2]);
            sb1.clickable.disable();
            sb2.clickable.disable();
            sb1.setVisibility(false);
            sb2.setVisibility(false);
            sb1.setLayer(-1.0f);
            sb2.setLayer(-2.0f);
            Compressed compressed = new Compressed(this);
            Expanded expanded = new Expanded(this);
            Expansion expansion = new Expansion(this);
            Compression compression = new Compression(this);
            // Together these links form the cycle compressed, expansion, expanded, compression,
            // compressed.
            compressed.expansion = expansion;
            expanded.compression = compression;
            expansion.expanded = expanded;
            compression.compressed = compressed;
            addState(compressed);
            addState(expanded);
            addState(expansion);
            addState(compression);
            initialState = compressed;
        }

        private class RoundButton: GuiElement
        {
            public Clickable clickable;
            Texture texture;
            Texture clicked;
            public RoundButton(Transform parent,ArrayList inputBanks,Texture tex,Texture c):base(parent,inputBanks,true)
            {
                AutomataBankMessagePassing messagePassing = null;
                AutomataBankBasicTouches basicTouches = null;
                // The loop stops once both banks are found. Any bank that is not found stays null.
                foreach (object o in inputBanks)
                {
                    if (o is AutomataBankMessagePassing) messagePassing = o as AutomataBankMessagePassing;
                    if (o is AutomataBankBasicTouches) basicTouches = o as AutomataBankBasicTouches;
                    if (messagePassing != null && basicTouches != null) break;
                }
                texture = tex;
                setTexture(tex);
                clicked = c;
                clickable = new Clickable(basicTouches, messagePassing, this, 0.3f);
                // Compared with a squared pixel distance, so this area acts as a squared radius. A
                // 100x100 texture gives a hit radius of 100 pixels.
                clickable.squareRadius = tex.width * tex.height;
            }
            public void setPosition(Vector2 position)
            {
                // Keeps the hit-test center matched to where the button is placed.
                clickable.center = position;
                base.setPosition(position);
            }
            public class Clickable : AutomataBankClickable
            {
                public Vector2 center;
                public float squareRadius;
                AutomataBankMessagePassing messageBank;
                RoundButton parent;
                public Clickable(AutomataBankBasicTouches basicTouches, AutomataBankMessagePassing messagePassing,RoundButton p,float deltaTime = 0.3f) : base(basicTouches, deltaTime, true)
                {
                    messageBank = messagePassing;
                    parent = p;
                }
                protected override bool clickablePoint(Vector2 position)
                {
                    // For example, center (0.1, 0.8) on a 1000x600 screen becomes (100, 480) in
                    // pixels.
                    Vector2 cp = new Vector2(Screen.width * center.x, Screen.height * center.y);
                    return (cp - position).sqrMagnitude <= squareRadius;
                }
                protected override void touched(Vector2 position,int times)
                {
                    // Only a touch count of 1 presses the button. It then swaps to the clicked
                    // texture and grows to 120. releaseTouch restores the normal texture and a
                    // size of 100.
                    if (times != 1) return;
                    parent.setTexture(parent.clicked);
                    parent.setSize(120, 120);
                    // The null check skips the call when no state has subscribed. The Clickable is
                    // passed as the second argument so listeners can tell which button sent it.
                    if (messageBank.GenericMessageDelegate2 != null) messageBank.GenericMessageDelegate2("expand", this);
                }
                protected override void releaseTouch()
                {
                    parent.setTexture(parent.texture);
                    parent.setSize(100, 100);
                }
            }

        }

        private abstract class BasicState : AutomataState
        {
            AutomataBankMessagePassing messageBank;
            protected abstract void OnClick();
            public BasicState(TestAutomata automata) : base(automata) { }
            /// <summary>
            /// Stores the first message-passing bank. The same bank is used to add the handler in
            /// OnRegister and remove it in OnUnRegister.
            /// </summary>
            protected override void OnAcquire()
            {
                foreach(object o in automata.eventBanks)
                {
                    if(o is AutomataBankMessagePassing)
                    {
                        messageBank = o as AutomataBankMessagePassing;
                        break;
                    }
                }
            }
            protected override void OnRegister()
            {
                messageBank.GenericMessageDelegate2 += clicked;
            }
            protected override void OnUnRegister()
            {
                messageBank.GenericMessageDelegate2 -= clicked;
            }
            void clicked(object obj1,object obj2)
            {
                // Sub-buttons also send "expand", but only a message from the main button's
                // Clickable reaches OnClick.
                if (!(obj1 is string)) return;
                if ((obj1 as string) != "expand") return;
                RoundButton.Clickable clickable = (automata as TestAutomata).button.clickable;
                if (object.ReferenceEquals(obj2,clickable)) OnClick();
            }
        }

        private abstract class TransitionState : AutomataState
        {
            protected RoundButton b,b1,b2;
            AutomataBankBasicEvents basicBank;
            float start;
            protected Vector2 p1, p2, pf;
            protected abstract void update();
            public TransitionState(TestAutomata automata): base(automata)
            {
                // Captures the buttons already created in OnCreate. pf is the main button's
                // position, and p1 and p2 are where the sub-buttons come to rest.
                b = automata.button;
                b1 = automata.sb1;
                b2 = automata.sb2;
                pf = new Vector2(0.1f, 0.8f);
                p1 = new Vector2(0.3f, 0.8f);
                p2 = new Vector2(0.5f, 0.8f);
            }
            protected override void OnAcquire()
            {
                foreach (object o in automata.eventBanks)
                {
                    if (o is AutomataBankBasicEvents)
                    {
                        basicBank = o as AutomataBankBasicEvents;
                        break;
                    }
                }
            }
            protected override void OnRegister()
            {
                basicBank.updateDelegate += update;
            }
            protected override void OnUnRegister()
            {
                basicBank.updateDelegate -= update;
            }
            protected override void OnEnter()
            {
                start = Time.time;
            }
            protected float status()
            {
                // Fraction of the 0.3 s transition that has passed since OnEnter. It exceeds 1
                // after 0.3 s.
                return (Time.time - start) / 0.3f;
            }
            /// <summary>
            /// With tension 1 this is f(t) = -4t^3 + 6t^2 - t. So f(0)=0, f(0.5)=0.5 and f(1)=1.
            /// The curve dips below 0 early, with f(0.1) at about -0.044, and overshoots near the
            /// end, with f(0.9) at about 1.044.
            /// </summary>
            float interpolate(float t)
            {
                float tensionPar = 1.0f;
                float alphaPar = tensionPar+1;
                float a = -2 * alphaPar;
                float b = 3 * alphaPar;
                float tSquared = t * t;
                float tCubed = tSquared * t;
                return a * tCubed + b * tSquared -tensionPar * t;
            }
            protected Vector2 position(Vector2 button,float t)
            {
                // Moves from pf toward the target by the eased fraction. For p1 at t=0.5 this
                // gives (0.1,0.8)+(0.2,0)*0.5 = (0.2,0.8).
                return pf + (button - pf) * interpolate(t); 
            }
        }

        private class Compressed : BasicState
        {
            public AutomataState expansion;
            public Compressed(TestAutomata automata):base(automata){ }
            protected override void OnClick()
            {
                automata.setState(expansion);
            }
            
        }
        private class Expanded : BasicState
        {
            public AutomataState compression;
            public Expanded(TestAutomata automata) : base(automata) { }
            protected override void OnClick()
            {
                automata.setState(compression);
            }
        }
        private class Expansion : TransitionState
        {
            public AutomataState expanded;
            public Expansion(TestAutomata automata) : base(automata) { }
            protected override void OnEnter()
            {
                // The base call records the start time that status measures from.
                base.OnEnter();
                b1.setVisibility(true);
                b2.setVisibility(true);
                b1.setPosition(pf);
                b2.setPosition(pf);
                // The main button is disabled so a tap cannot interrupt the slide.
                b.clickable.disable();
            }
            protected override void update()
            {
                float ts = status();
                // After 0.3 s the sub-buttons snap exactly onto their targets, all three buttons
                // are re-enabled, and the state moves to expanded.
                if(ts>1)
                {
                    b1.setPosition(p1);
                    b2.setPosition(p2);
                    b1.clickable.enable(true);
                    b2.clickable.enable(true);
                    b.clickable.enable(true);
                    automata.setState(expanded);
                }
                else
                {
                    b1.setPosition(position(p1,ts));
                    b2.setPosition(position(p2,ts));
                }
            }
        }
        private class Compression : TransitionState
        {
            public AutomataState compressed;
            public Compression(TestAutomata automata) : base(automata) { }
            protected override void OnEnter()
            {
                base.OnEnter();
                // All three buttons are disabled while they slide back.
                b.clickable.disable();
                b1.clickable.disable();
                b2.clickable.disable();
            }
            protected override void update()
            {
                float ts = status();
                if(ts>1)
                {
                    // Once the slide ends, only the main button is re-enabled. The sub-buttons
                    // stay hidden and disabled until the next expansion.
                    b1.setVisibility(false);
                    b2.setVisibility(false);
                    b.clickable.enable(true);
                    automata.setState(compressed);
                }
                else
                {
                    // Running the curve on 1-ts plays the expansion in reverse, from p1 and p2
                    // back to pf.
                    b1.setPosition(position(p1,1-ts));
                    b2.setPosition(position(p2,1-ts));
                }

            }
        }
    }
}
