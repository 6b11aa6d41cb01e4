/*
 * Checks two screen-scaled GUI pieces of the race scene: the countdown text that the manager
 * holds, and the per-car HUD dials added to the car prefab before play. Counter builds a GUIText
 * object under the manager with a 50 point yellow font. The single test sets a 1920 by 1080
 * screen, previews one counter at 1000 by 800, plays one frame, then reads the font, the
 * visibility and the dial positions. The finally block puts the screen back to 1024 by 768, so
 * later tests don't start at the larger size.
 */
using UnityEngine;
using Xunit;

// Job 20: the GUI helpers in the example's race scene: the manager's initial counter and a per-car HUD on the car prefab.
public class GuiTests
{
    /// <summary>
    /// The counter needs a GUIText on its own object and sits under the manager's transform.
    /// ActiveOnStart decides whether play begins with the text shown, or hidden with its object
    /// deactivated.
    /// </summary>
    static IRDSInitialCounter Counter(string name, bool activeOnStart)
    {
        GameObject g = new GameObject(name);
        g.transform.parent = RaceScene.Manager.transform;
        g.AddComponent<GUIText>();
        IRDSInitialCounter counter = g.AddComponent<IRDSInitialCounter>();
        counter.baseFontSize = 50;
        counter.fontColor = Color.yellow;
        counter.ActiveOnStart = activeOnStart;
        return counter;
    }

    [Fact]
    public void InitialCounterShowsHidesAndScalesItsFontAndTheHudDialsFollowTheScreen()
    {
        Screen.SetResolution(1920, 1080);
        try
        {
            RaceScene.Build(new RaceScene.Options { aiCars = 0 });
            IRDSInitialCounter counter = RaceScene.Manager.InitialCounter = Counter("Countdown", true);
            IRDSInitialCounter hidden = Counter("Go", false);
            counter.applyModifications(new Vector2(1000, 800));//as the editor previews it
            // The preview scales the 50 point base by the smaller side over 1000: 50 * 800 / 1000
            // = 40.
            Assert.Equal(40, counter.GetComponent<GUIText>().fontSize);
            // The HUD is added to the loaded prefab, so the car spawned from it in play carries
            // these dial sizes.
            IRDSCarHUDSettings hud = ((GameObject)Resources.Load("Cars/Coupe")).AddComponent<IRDSPerCarGUI>().carHud;
            hud.dialRpmWidth = 300;
            hud.dialRpmHeight = 200;
            hud.dialSpeedoWidth = 600;
            hud.dialSpeedoHeight = 250;
            hud.tireSize = 0.5f;
            hud.tireTexture = new Texture { width = 128, height = 256 };
            Host.Play();
            Host.Frame();

            GUIText text = counter.GetComponent<GUIText>();
            Assert.True(text.enabled);
            Assert.Equal(54, text.fontSize);//50 on a 1000 pixel screen, scaled by the smaller side
            Assert.Equal(Color.yellow, text.material.color);
            Assert.False(hidden.GetComponent<GUIText>().enabled);
            Assert.False(hidden.gameObject.activeSelf);
            // Hiding only disables the text; the object itself stays active, unlike the counter
            // that started hidden.
            counter.deactivateGUI();
            Assert.False(text.enabled);
            Assert.True(counter.gameObject.activeSelf);
            counter.activateGUI();
            Assert.True(text.enabled);

            //the dials sit their size (given for a 1500 pixel wide screen, scaled to this one) from the bottom right
            IRDSCarHUDSettings carHud = RaceScene.Manager.OpponentsVar[0].GetComponent<IRDSPerCarGUI>().carHud;
            Assert.Equal(1.28f, carHud.proportionalSize, 4);
            Assert.Equal(1920 - 300 * 1.28f, carHud.rpmBarDialscreenWidth, 3);
            Assert.Equal(1080 - 200 * 1.28f, carHud.rpmBarDialscreenHeight, 3);
            Assert.Equal(1920 - 600 * 1.28f, carHud.speedGaugeDialscreenWidth, 3);
            Assert.Equal(1080 - 250 * 1.28f, carHud.speedGaugeDialscreenHeight, 3);
            // The tyre picture is tireSize times the 128 by 256 texture, so 64 by 128. It is
            // scaled by 1920 / 1500 = 1.28 and set back by that from the bottom right.
            Assert.Equal(1920 - 64 * 1.28f, carHud.tireScreenWidth, 3);
            Assert.Equal(1080 - 128 * 1.28f, carHud.tireScreenHeight, 3);
            // The gear readout is expected at the full screen width, not set back by any size.
            Assert.Equal(1920, carHud.gearScreenWidth);
        }
        finally
        {
            Screen.SetResolution(1024, 768);
        }
    }
}
