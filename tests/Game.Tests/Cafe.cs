using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CatCafe.AI;
using CatCafe.Behaviours;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.UI;
using CatCafe.UI.ModalDialogue;
using CatCafe.UIControllers;
using UnityEngine;
using UnityEngine.UI;
using UPlatform;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>
    /// The running game, started by the start's own code: a new guest has logged in on the backend stand-in,
    /// accepted the privacy terms and is in the café. A test class takes it as a class fixture.
    /// </summary>
    public class Cafe : IDisposable
    {
        public readonly List<string> Errors = new List<string>();
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        /// <summary>Each currency change made since the game started; a test class clears it as it begins.</summary>
        public readonly List<TransactionInstance> Made = new List<TransactionInstance>();

        public Cafe() : this(false)
        {
        }

        /// <summary>A development start (GAME_DEVELOPMENT_BUILD=1) when asked, else a release start.</summary>
        protected Cafe(bool development)
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
            Environment.SetEnvironmentVariable("GAME_DEVELOPMENT_BUILD", development ? "1" : null);
            Application.logMessageReceived += OnLog;
            Host.Program.Start();
            Run("frames 60",
                "tap Canvas/LoginUI/GDPRPrivacyPanel/Toggle",
                "tap Canvas/LoginUI/GDPRPrivacyPanel/Submit",
                "frames 150");
            Assert.True(Get<StartableManager>().IsGameStarted());
            Get<InventoryManager>().OnCurrencyModified += Record;
        }

        void Record(TransactionReceiptInstance receipt)
        {
            Made.Add(receipt.TransactionInstance);
        }

        void OnLog(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
            {
                Errors.Add(condition + "\n" + stackTrace);
            }
        }

        /// <summary>What the main scene's container holds (managers, controllers, panels).</summary>
        public T Get<T>()
        {
            return UnityEngine.Object.FindObjectOfType<SceneContext>().Container.Resolve<T>();
        }

        /// <summary>Runs the start's commands (frames, seconds, tap, key, dump); returns what they printed.</summary>
        public string Run(params string[] commands)
        {
            StringWriter output = new StringWriter();
            foreach (string command in commands)
            {
                Host.Program.Run(command, output);
            }
            return output.ToString();
        }

        /// <summary>Closes the dialogs that come up meanwhile (a level-up's comes after its reward images load).</summary>
        public void CloseDialogs()
        {
            for (int i = 0; i < 30; i++)
            {
                Run("frames 10");
                if (Get<ModalDialogueController>().ContainsOrIsShowingDialogueOfType<ModalDialogueBase>())
                {
                    Get<ModalDialogueManager>().CloseModalDialogue(false);
                }
            }
        }

        /// <summary>No dialog and no selected menu button; the errors of what came before are forgotten.</summary>
        public void ClearScreen()
        {
            CloseDialogs();
            Get<MenuManager>().DeselectAllButtons();
            Run("frames 40");
            Errors.Clear();
        }

        /// <summary>Taps away every dialog that is showing.</summary>
        public void DismissDialogs()
        {
            for (int i = 0; i < 10; i++)
            {
                ModalDialoguePanel panel = Get<ModalDialogueContainer>().GetComponentsInChildren<ModalDialoguePanel>().FirstOrDefault();
                if (panel == null)
                {
                    return;
                }
                Run("tap Canvas/ModalDialogueContainer/" + panel.name + "/DismissButton", "frames 60");
            }
        }

        /// <summary>The first cat, adopted from the collection as a new player does, if no cat is yet; then the frames given run.</summary>
        public bool AdoptFirstCat(int frames)
        {
            if (Get<WorldManager>().GetAllCats().Any(c => c.Level > 0))
            {
                return false;
            }
            Run("tap MenuPanelCanvasInstance/ResizableCanvas/MenuPanelRoot/MenuPanel/CatInventoryButton", "frames 30",
                "tap Canvas/CatInventory/BG/Viewport/Content/CatInventoryCard", "frames 30",
                "tap Canvas/CatInfoContainer/Window/InfoBG/Mask/Container/Content/LevelUpSection/LevelUpButton", "frames " + frames);
            return true;
        }

        /// <summary>Earns the XP of the levels up to that one and closes their level-up dialogues.</summary>
        public void ReachLevel(int level)
        {
            InventoryManager inventory = Get<InventoryManager>();
            while (inventory.GetPlayerLevel() < level)
            {
                inventory.ModifyCurrency(Currency.XP, inventory.GetXPRequiredForNextLevel() - Get<WorldManager>().GetInventory().XP);
                RunUntil(() => Shown("Canvas/ModalDialogueContainer/ModalLevelUpDialoguePanel"));
                Run("frames 60", "tap Canvas/ModalDialogueContainer/ModalLevelUpDialoguePanel/DismissButton", "frames 30");
            }
        }

        /// <summary>The clock goes on until a customer waits for a cat.</summary>
        public CustomerBehaviour WaitForCustomer()
        {
            for (int i = 0; i < 30; i++)
            {
                CustomerBehaviour customer = UnityEngine.Object.FindObjectsOfType<CustomerBehaviour>()
                    .FirstOrDefault(c => ((CustomerAI)c.AI).CurrentAction == CustomerAction.WaitForService);
                if (customer != null)
                {
                    return customer;
                }
                Cheat(TimeSpan.FromSeconds(10));
                Run("frames 30");
            }
            throw new InvalidOperationException("No customer came");
        }

        /// <summary>
        /// The hard currency the backend holds for the player, once the game's requests in flight have landed (a frame waits
        /// for them; an ADD_HC of nothing then answers with the balance).
        /// </summary>
        public int BackendHC()
        {
            Run("frames 1");
            HCTransactionData reply = null;
            Get<PlatformServer<WorldInstance, CatCafePublicData>>().AddHC("Generic", 0, d => reply = d);
            RunUntil(() => reply != null);
            return reply.current_hc;
        }

        public void NoErrors()
        {
            Assert.True(Errors.Count == 0, string.Join("\n", Errors));
        }

        public void Cheat(TimeSpan time)
        {
            Get<TimeManager>().CheatTime(time);
        }

        /// <summary>Runs frames until the condition holds (a reply from the backend arrives on the frame loop).</summary>
        public void RunUntil(Func<bool> condition)
        {
            for (int frame = 0; !condition() && frame < 300; frame++)
            {
                EngineHost.Frame();
            }
        }

        /// <summary>Runs frames, a little real time apart for the backend's replies, until done.</summary>
        public void Until(Func<bool> done)
        {
            for (int frame = 0; frame < 300 && !done(); frame++)
            {
                System.Threading.Thread.Sleep(5);
                Run("frames 1");
            }
            Assert.True(done());
        }

        /// <summary>Runs frames, the game's clock going on with them, until done.</summary>
        public void ClockUntil(Func<bool> done)
        {
            for (int frame = 0; frame < 3000 && !done(); frame++)
            {
                Cheat(TimeSpan.FromSeconds(EngineHost.FrameStep));
                EngineHost.Frame();
            }
            Assert.True(done());
        }

        /// <summary>A tap on the object, through the start's command.</summary>
        public void Tap(Component target)
        {
            Assert.Equal("", Run("tap " + PathOf(target)));
        }

        /// <summary>A drag from the object onto another, or to a point or offset (see the start's drag command).</summary>
        public void Drag(Component from, string to)
        {
            Assert.Equal("", Run("drag " + PathOf(from) + " " + to));
        }

        public void Drag(Component from, Component to)
        {
            Drag(from, PathOf(to));
        }

        /// <summary>The hierarchy path of an object, as the start's commands name it (Name[N] where siblings share a name).</summary>
        public static string PathOf(Component component)
        {
            string path = EngineHost.PathStep(component.transform);
            for (Transform t = component.transform.parent; t != null; t = t.parent)
            {
                path = EngineHost.PathStep(t) + "/" + path;
            }
            return path;
        }

        public static bool Shown(string path)
        {
            GameObject found = EngineHost.FindPath(path);
            return found != null && found.activeInHierarchy;
        }

        public static string Text(string path)
        {
            return EngineHost.FindPath(path).GetComponent<Text>().text;
        }

        public static string TextAt(string path)
        {
            Assert.True(Shown(path), path + " is not shown");
            return Text(path);
        }

        /// <summary>Sends a request and runs frames until its callback has run on the main thread (for tests that start the game themselves too).</summary>
        public static T Await<T>(Action<Action<T>> send) where T : class
        {
            T result = null;
            send(r => result = r);
            for (int frame = 0; result == null && frame < 20; frame++)
            {
                EngineHost.Frame();
            }
            Assert.NotNull(result);
            return result;
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            Host.Program.Stop();
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
            Environment.SetEnvironmentVariable("GAME_DEVELOPMENT_BUILD", null);
            if (Directory.Exists(DataDir))
            {
                Directory.Delete(DataDir, true);
            }
        }
    }
}
