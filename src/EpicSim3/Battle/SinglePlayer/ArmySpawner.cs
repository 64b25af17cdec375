/*
 * Runs the AI opponent for single-player battles. On Awake it reads tuning values and deserializes
 * every XML troop layout found in Resources into four per-arena buckets. When no PlayerInfos
 * exists, Awake starts a countdown at once instead. A countdown start, normal or tutorial, picks a
 * layout and spawn point, sets Loaded and starts the spawning coroutine. That coroutine names the
 * AI, then walks the layout's entries in order, waiting an energy-based delay before spawning each
 * weighted-random troop. Leaving the room or disconnecting stops it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using EpicSim3.Battle.SinglePlayer;
using My_General;
using My_Network;
using UnityEngine;
using UnityEngine.AI;
using Object = UnityEngine.Object;
using System.Globalization;

namespace EpicSim3.Battle.SinglePlayer
{
    public class ArmySpawner : MonoBehaviour
    {

        #region public properties

        /// <summary>
        /// Copied from the serialized countdownTime on every countdown start; only this class can
        /// read it.
        /// </summary>
        public float CountdownTime { private get; set; }
        /// <summary>
        /// Copied from the serialized energyPerSecond on every countdown start, so the Awake value
        /// read from general stats takes effect.
        /// </summary>
        public float EnergyPerSecond { private get; set; }
        /// <summary>
        /// World position where every AI troop is instantiated; set from troopSpawnPoint (tutorial)
        /// or the arena's first Player2 spawner.
        /// </summary>
        public Vector3 TroopSpawnPoint { private get; set; }

        #endregion

        #region serialize fields

        [SerializeField] 
        private float countdownTime;
        [SerializeField]
        private float energyPerSecond = 1f;
        [SerializeField] 
        private CardsList cardsList;
        [SerializeField] 
        private TextAsset[] armyXmls;
        [SerializeField]
        private TextAsset TutorialXml;
        /// <summary>
        /// Deserialized by StartCountdown only when no ArenaManager instance exists.
        /// </summary>
        private TextAsset armyXml;
        /// <summary>
        /// Layout currently being spawned; its TroopPositions are walked in order by startSpawning.
        /// </summary>
        public TroopSettings ArmySettings;
        [SerializeField] 
        private Transform troopSpawnPoint;
        [SerializeField]
        private List<TroopSettings> TroopSettings = new List<TroopSettings>();
        /// <summary>
        /// One list per arena index 0 to 3, filled in Awake; StartCountdown draws a random layout
        /// from the current arena's list.
        /// </summary>
        private List<List<TroopSettings>> TroopSettingsByArena = new List<List<TroopSettings>>();

        #endregion

        #region private variables

        /// <summary>
        /// Gate for startSpawning, which blocks on WaitUntil until this turns true after a layout
        /// and card list are set.
        /// </summary>
        private bool Loaded;
        /// <summary>
        /// Cleared by StopSpawning and re-checked after each wait, so a troop whose delay was
        /// already running is not spawned.
        /// </summary>
        private bool canSpawn;
        /// <summary>
        /// When true, troops spawn one frame apart, keep level 1 and get 70% health and damage, and
        /// the start-timer RPC is skipped.
        /// </summary>
        private bool isTutorialBattle;
        /// <summary>
        /// Source pool of display names for the AI opponent; PickAiName draws from ToUseNames,
        /// which is refilled from this list in Awake.
        /// </summary>
        private List<string> AiNames = new List<string>()
        { "Crazy Anyone", "Big Ben", "Garden Heart", "butterfly", "Sinister", "It Wasn’t Me", "Miss Kick", "Grey Mare",
            "You are so Wonk", "Sidewalk Enforcer", "Teen punch", "White Sand", "Say cute", "Teen Rose", "Life Racer",
            "Doom", "Independent Melvin", "WarSyndrome", "Always Teste", "Diva hot", "Tacklebox", "forgivingyou",
            "Little Miss Piggy", "Dimples", "Little Miss Cupcake", "Angel Snowflakes", "Honeycomb", "Crazy Leader",
            "Brutal", "Lovely Lights", "Apple Honeypie", "The Prophet", "hipsterizeddolls", "little", "Sky Bully",
            "Snerus", "Dear sweetie", "Far Racer", "Muffinhead", "Fruity Touch", "mr. mister", "Awesome Honey",
            "Lemon Honeypie", "deliriousmistakes", "Marshmallow Honey", "Mike Adamle", "Kunning king", "Atomic Rooster",
            "Fairy Fresh", "Lovely Poison", "OrdinaryGentelman", "1ddreamoutloud", "Firestix", "Bold Style", "Gunhawk",
            "Passion", "Dry Fisher", "Teen Touch", "Strange Evil", "Internet Princess", "Zenith Lead", "Best Peace",
            "Xoom lady", "Turnip King", "Teen Hug", "Geordie", "Bean Basket", "Take Away", "Dolly", "OpelSpeedster",
            "Hiphop", "AWESOME LYK THaT", "Lasmo", "Slow Trot", "Cool pineapple", "Doll Face", "Shy Doll", "Oodles",
            "Rainbow Doll", "Cross Thread", "NONAME", "POTATO LOVER", "Space Walker", "Troll", "Born confused", "Gail102",
            "Ridge Runner", "Honeybear", "NoisYBoY", "Angel Memories", "Cutie", "Honey bear Doll", "Feature Swag", "Honey",
            "2Star Princess", "Nightmare King", "Cool guy", "Foxface", "Elegant Point", "Technophyle", "Yellow Menace",
            "NetFreak", "Criss Cross", "WarlockOPain", "JesusoChristo", "nora vale", "Melody", "Bite Glory", "Yes Time",
            "Blossom", "Mr. Lucky", "Heavenly", "Babykins", "Honey Girl", "Garden Rose", "David A", "Smile Somewhat",
            "Girly", "AmazingHuh", "Canadian Violinist", "Love Speeder", "Tight Sight", "lovely", "Kitty Dance", "Angel Lamb",
            "Awesome me", "Angel twins", "Dylanf3", "Cuddle Bear", "Bold Touch", "Cozy button", "Kisses", "Neophyte Believer",
            "Hangman", "Angel Froggie", "fire3232", "Starhawke Mystery", "Lollipop Honey Bear", "Dawnofdusk", "aranamor",
            "Old Regret", "Elegant Friendship", "The Dude", "Raging Again", "Awesome pie", "Daisy Louise", "Meman5000", "Sarah",
            "camerashy443", "Piggy Honeybear", "Cybertron", "evil weevil", "haltyoudoglovers", "Doll Diamond", "kartier klass",
            "thegirl withstarsforeyes", "Windy Miller", "Facer Racer", "Your parenting stinks", "Pink Garden", "zada2011",
            "Enough is enough", "Silver", "raremixedchick", "Mr. Peppermint", "Hellboy", "bearhugs", "Moon killer", "Bugger",
            "Scott Evil", "Hideki Ryuga", "Grenade Sucker", "Howling Swede", "Doll", "snowflake", "Beauty", "I Ran Over The Easter Bunny",
            "georgeyves", "Bob", "Grace Shower", "Honey Blossom Dimples", "Rainbow Blooms", "Shadow of Love", "livingfree8", "Tricky Mind",
            "megan eve", "sweetie", "Handy Man 7", "Day Hawk", "Teen Boo", "Wild Born", "Felix Marlow", "RedKingdom", "Planted Brain",
            "Ice Geek", "Pink Style", "Kit Denholm", "printer", "Just Ice", "Honey Stars Twinkles", "negatorri", "Luis", "Looney Looser",
            "lets run away to yesterday", "Metalhead", "Pink prank", "I Best", "Insta Genius", "Daily Punch", "Hyper", "mylifesabeautifuldisaster",
            "yourea lion", "Panic Point", "Tattoo Puncher", "Erak606", "Haggy Pie", "Little Cobra", "Luvitus", "Blue Bus", "Epic angel", "Seven Shots",
            "Cute sugar", "Lime Green Soda", "SavageClown", "Frozen", "DosentAnyoneCare", "Cruiser", "Lord voldemort", "Owen Hartle", "Queen Honey Blossom",
            "Deal Looser", "Kitty Melody", "GouGou", "Fresh Foam", "Kitty Bloom", "Fiddlesticks", "RandomIdoit", "Bodhi", "Swag Grant", "geez", "Pink Page",
            "TEH CATFACE", "OverKill", "Rainbow Kitty", "Meat Duck", "unic0rns taking0ver", "Dear angel", "Cool strawberry", "Shiny Seashells", "TallButShort",
            "Lovely Dear", "Tina Fey", "beyond my thoughts", "Glamorous angel", "Dove girl", "they’re lying 2 u", "Rock", "Star Shadow", "Little Trout",
            "Silent Eyes", "Zoropie5", "Couch King", "Rainbow Colours", "Marshmallow Man", "Super Nigga", "estrellaceleste", "Passion Fruit", "Darling Dragon",
            "pooldude", "Hitch Hiker", "Monster", "silverboyp", "infinity skylines", "Nightmare", "PrincessLand", "Dark", "Angel Wonderland", "Gozmit", "Lil Okie",
            "Toxic", "Chzydeath", "Jolly", "SecretAgent", "Lollipop Princess", "deano", "I Wisher", "Infinite", "runfromp", "marett", "s a v anna h", "5th angel",
            "Pill Head", "Sober Slap", "CryingRock", "Last Min stand on the Earth", "Peppermint Kisses", "meN@ citY", "Freaky Fred Creep", "Dredd", "pretty",
            "Entertain me", "selenago", "Bear In The Big Blue House", "Moon Down", "Greek Goat", "Dave Days", "Teen Graph", "Happy", "Still Dancer", "Rose Rain",
            "mywholeotherworld", "SmartGeek", "Bad Captain", "Corin Ashby", "Honey Maker", "IThinkALot", "Muffins", "Cuteness", "Glitter", "Yeah Me", "Trumphant Loser",
            "hipster retspih", "capncrunchcx", "Afro head", "Lover Dropper", "El Pollo Loco", "Jellybeans", "Couldnt Find Good Name", "SmothersTheWorld", "Awesome Dreamer",
            "dacutiepuppy", "Lovely Dove", "Mind Freezer", "Angel Munchkin", "Papa Smurf", "Honey Sweet Lips", "last1youlove", "catlover2011", "Stephen Returns", "CANTfindKEYBOARD",
            "IcyFlame", "Smart Swag", "Nicky Jane", "Tweety Sweetie", "Prometheus", "peap0ds", "I World", "Angel Honeybear", "Shadow", "Warior135", "Angel Cherub", "JRyno",
            "Honey Doll", "Lily", "Red Queen", "lue20012", "No Limits", "Honey bear Sunflower", "0hhey beautiful", "fairy", "Foxy", "KyoDemer", "Swerve", "PrincessKingdom", "Neo",
            "Gamer Simmer", "Awesome angel", "Swag Swamped", "k happiness", "Lol Fool", "Darvince", "Casiie s", "High Beam", "Syfaro", "if only weknew", "Snow Princess",
            "Doll beautiful", "Honeycake", "Say Something", "CoreFinder", "MineMan 620", "Flyswat", "Ms. JB", "Kozmo", "Crashtest", "baby", "Frustrated Monk", "Looser Bad",
            "how tobe indie", "Brendan170", "Jelly Fish", "liivey0urlifee", "Flower Fine", "Baking Brain", "Draconus", "Bubbly", "Mistalee", "Sweet Quail", "Boomn4x4",
            "g00d vib3zzz", "Cute Pixel", "Gone by by", "Deal Cereal", "Live Pink", "Squatch", "Ego Ever", "woowoo678", "broswen", "Hello Goodbye", "chiquitita", "Hamish",
            "Genius General", "angelic", "Snow Angel", "Mind Probe", "TheChillPixel", "Smiling Face", "Miss T", "Jory Calden", "Successful Loser", "DontStealMyBacon",
            "chan theillest", "Jelly Bean Brownies", "Disco Psycho", "almidi", "Squirrel Nuts", "Redwild10", "GamingChanging", "Tiny Wrestler", "Zkyo", "Cheeky girl", "Heart",
            "Angel Goldfish", "Chuckles", "Honey Stars Sunshine", "Em0srawk", "Bear", "SeaBoundRhino", "Cute light", "Deal Anneal", "lorindavi", "Tomas Redd", "ayee erbear", "Rainblow Bubbles",
            "Broomspun", "CoreOfLore", "Camille Grammer", "CyberKing", "Oops Lady", "Brain Dead", "ANONYMOUS", "just some teenager", "Thrasher", "Angelberry", "Midnight Rambler", "claudia colombian",
            "Tulip Bed", "Elegant pin up", "Awesomus Maximus", "Honey Bell", "White Storm", "Kingdom Warrior", "DivinityV2", "Silvermoon", "sparkling lace", "Sandbox", "Jade Bad", "Cute Eyes",
            "Random Burglar", "Cute", "Rosanna", "Batman", "Bram Tully", "News Deal", "Zod", "mycrownmykingdom", "Little Gorilla", "Enigma", "Baby Dream", "Pie sweetness", "OmnipotentBeing",
            "Blonde Bond", "No Rules", "Maple Leaf", "Jaycee", "angelic smiles", "Avenger", "itsjohalibro", "Walking Statue", "Yad", "Buckshot", "Fish", "GawdOfROFLS", "Flower", "scyp10",
            "I Has A Question", "Peppermint Candy", "Leftfoot", "Napalm Bomb", "Ghost", "Kitty Angel", "Doodles", "Ankit", "Pink Award", "vittyalex", "sparkly", "Magenta", "Dixie", "Max", "sweet",
            "Cookie", "Lil Puppy Dog", "LokiDarkfire", "Scarface", "ForBlueS", "Arrow", "Neurotic", "Twitch", "Commando", "Smile Everywhere", "Pokie", "Hypnosis", "Happy Murcia", "Usernamenotfound", "Compact Racer", "Smilee Doll", "Eifersu", "Veal Deal", "Rooster"
        };
        /// <summary>
        /// Names already handed out, oldest first; PickAiName returns the oldest one to the pool
        /// once the pool gets small.
        /// </summary>
        private List<string> UsedNames = new List<string>();
        /// <summary>
        /// Names still available to PickAiName; starts as a full copy of AiNames.
        /// </summary>
        private List<string> ToUseNames = new List<string>();

        #endregion

        #region unity methods

        private void Awake()
        {
            // Without PlayerInfos there are no stats or cards to load, so the else branch goes
            // straight to a countdown.
            if (PlayerInfos.Instance)
            {
                // Rebuilt here so the pool starts full with every AI name and nothing marked used.
                UsedNames = new List<string>();
                ToUseNames = new List<string>();
                for (int i = 0; i < AiNames.Count; i++)
                {
                    ToUseNames.Add(AiNames[i]);
                }
                // Defaults 30 and 1 apply when the general stats have no value for these keys.
                countdownTime = PlayerInfos.Instance.MyGeneralStats.RetValueNum("ArmyAssignTime", 30);
                energyPerSecond = PlayerInfos.Instance.MyGeneralStats.RetValueNum("EnergyPersec", 1);
                // Loads every asset under Resources; only text assets holding an XML declaration
                // are kept below.
                var loadedObjects = Resources.LoadAll(string.Empty);
                TroopSettings = new List<TroopSettings>();
                TroopSettingsByArena = new List<List<TroopSettings>>();
                // Four buckets, one per arena index; a layout whose ArenaId is outside 0 to 3
                // would throw on the Add below.
                for (var i = 0; i < 4; i++)
                {
                    var data = new List<TroopSettings>();
                    TroopSettingsByArena.Add(data);
                }
                for (var i = 0; i < loadedObjects.Length; i++)
                {
                    // Any XML text asset in Resources is assumed to be a TroopSettings document;
                    // one with another root fails to deserialize.
                    if (loadedObjects[i].GetType().ToString().Contains("TextAsset") &&
                        loadedObjects[i].ToString().Contains("<?xml version="))
                    {
                        using (var reader = new StringReader(loadedObjects[i].ToString()))
                        {
                            var serializer = new XmlSerializer(typeof(TroopSettings));
                            var troopSettings = (TroopSettings) serializer.Deserialize(reader);
                            TroopSettings.Add(troopSettings);
                            // Each layout is kept both in the flat list and in its arena bucket.
                            TroopSettingsByArena[troopSettings.ArenaId].Add(troopSettings);
                        }
                    }
                }
            }
            else
            {
                StartCountdown();
            }
        }
        private void OnEnable()
        {
            // Leaving the room or losing the Photon connection halts AI spawning.
            NetworkManager.OnRoomLeft += LeftTheRoom;
            NetworkManager.OnPhotonDisconnected += LeftTheRoom;
        }
        private void OnDisable()
        {
            // Unsubscribed on disable and again on destroy; removing a handler that is not
            // attached has no effect.
            NetworkManager.OnRoomLeft -= LeftTheRoom;
            NetworkManager.OnPhotonDisconnected -= LeftTheRoom;
        }
        private void OnDestroy()
        {
            NetworkManager.OnRoomLeft -= LeftTheRoom;
            NetworkManager.OnPhotonDisconnected -= LeftTheRoom;
        }
        #endregion

        #region network callbacks

        private void LeftTheRoom()
        {
            StopSpawning();
        }

        #endregion

        #region public methods

        /// <summary>
        /// Starts the scripted tutorial army from TutorialXml, using the serialized troopSpawnPoint
        /// rather than an arena spawner.
        /// </summary>
        public void StartTutorialCountdown()
        {
            if (Application.isEditor)
                Debug.Log("StartTutorialCountdown");
            // Loaded is cleared while the layout is replaced so a running coroutine cannot read a
            // half-set army.
            Loaded = false;
            CountdownTime = countdownTime;
            EnergyPerSecond = energyPerSecond;
            TroopSpawnPoint = troopSpawnPoint.position;
            using (var reader = new StringReader(TutorialXml.text))
            {
                var serializer = new XmlSerializer(typeof(TroopSettings));
                ArmySettings = (TroopSettings) serializer.Deserialize(reader);
            }
            if (PlayerInfos.Instance)
            {
                // Swaps in the player's full card list so every troop id in the layout can be
                // looked up.
                cardsList = PlayerInfos.Instance.AllCards;
            }
            Loaded = true;
            isTutorialBattle = true;
            StartSpawning();
        }
        public void StartCountdown()
        {
            if ( Application.isEditor )
                Debug.LogWarning("StartCountdown");
            // Only starts from the Waiting game state; any other state makes repeated calls do
            // nothing.
            if (Timer.Instance.ThisGameState != PublicEnums.GameState.Waiting)
                return;
            Loaded = false;
            CountdownTime = countdownTime;
            EnergyPerSecond = energyPerSecond;
            // The AI spawns as player 2, at the first Player2 spawner of the current arena.
            TroopSpawnPoint = ArenaManager.Instance.AllArenas[ArenaManager.Instance.ArenaId].Player2Spawners[0].position;
            if (ArenaManager.Instance)
            {
                troopSpawnPoint = ArenaManager.Instance.AllArenas[ArenaManager.Instance.ArenaId].Player2Spawners[0].transform;
                // Picks a random layout from the current arena's bucket, so the bucket for that
                // arena must not be empty.
                ArmySettings = TroopSettingsByArena[ArenaManager.Instance.ArenaId][GeneralCalls.RandomNum(0, TroopSettingsByArena[ArenaManager.Instance.ArenaId].Count)];
                while (ArmySettings.ArenaId != ArenaManager.Instance.ArenaId)
                {
                    troopSpawnPoint = ArenaManager.Instance.AllArenas[ArenaManager.Instance.ArenaId].Player2Spawners[0].transform;
                    ArmySettings = TroopSettingsByArena[ArenaManager.Instance.ArenaId][GeneralCalls.RandomNum(0, TroopSettingsByArena[ArenaManager.Instance.ArenaId].Count)];
                }
                if (Application.isEditor)
                    Debug.Log("Ai Army " + ArmySettings.SettingsName);
            }
            else
            {
                using (var reader = new StringReader(armyXml.text))
                {
                    var serializer = new XmlSerializer(typeof(TroopSettings));
                    ArmySettings = (TroopSettings)serializer.Deserialize(reader);
                }
            }
            if ( PlayerInfos.Instance )
            {
                cardsList = PlayerInfos.Instance.AllCards;
            }
            // Set last, after the layout and cards are ready, so the waiting coroutine proceeds
            // with complete data.
            Loaded = true;
            isTutorialBattle = false;
            StartSpawning();
        }

        /// <summary>
        /// Started by name so StopSpawning can halt it; Unity's StopCoroutine(string) only stops
        /// coroutines started with a string.
        /// </summary>
        public void StartSpawning()
        {
            canSpawn = true;
            StartCoroutine("startSpawning");
        }

        public void StopSpawning()
        {
            canSpawn = false;
            StopCoroutine("startSpawning");
        }
        
        /// <summary>
        /// Draws a random name from the pool and records it as used. Once the pool falls to half of
        /// AiNames, each pick returns the oldest used name. With 10 names, picks 1 to 4 shrink the
        /// pool to 6. Pick 5 brings it to 5, which triggers the return of pick 1. From then on the
        /// pool is back at 6 after every call, so a name comes back only after several other picks.
        /// </summary>
        public string PickAiName()
        {
            int id = GeneralCalls.RandomNum(0, ToUseNames.Count);
            string pick = ToUseNames[id];
            ToUseNames.RemoveAt(id);
            //check if id we are waning up is getting low we clone our used number(those names get to be used again)
            if (ToUseNames.Count <= AiNames.Count / 2)
            {
                ToUseNames.Add(UsedNames[0]);
                UsedNames.RemoveAt(0);
            }
            //add our name to used name
            UsedNames.Add(pick);
            return pick;
        }
        #endregion

        #region privat methods

        /// <summary>
        /// Runs once per battle start; the loop below spawns one troop per TroopPositions entry, in
        /// list order.
        /// </summary>
        private IEnumerator startSpawning()
        {
            //add AI as player 2 to arena
            if (NetworkCalls.PlayerId == 1)
            {
                // Moves the local player from id 1 to 0, freeing slot 1 for the AI, and tells the
                // arena a player joined; no receiver is required.
                NetworkCalls.PlayerId = 0;
                ArenaManager.Instance.Arena.SendMessage("Player1Joined",
                    SendMessageOptions.DontRequireReceiver);
            }

            // The same picked name is shown on the game-over screen and as the in-game enemy
            // nickname.
            Ui_Manager.Instance.gameOver_Gui.enemyName_Txt.text = PickAiName();
            //set enemy name 
            Ui_Manager.Instance.inGame_Gui.enemy_nickname_Text.text =
            Ui_Manager.Instance.gameOver_Gui.enemyName_Txt.text;
            // Parallel lists: each troop id spawned so far and the level it was given, so repeats
            // of a troop keep one level.
            List<string> SpawnIds = new List<string>();
            List<int> SpawnLevel = new List<int>();
            yield return new WaitUntil(() => Loaded);
            if (!isTutorialBattle)
            {
                // The shared match timer is started for all clients only in normal battles.
                RPCManager.Instance.AddCall(Timer.Instance.transform.name, "SendStartTimer", "All");
            }
            if (Application.isEditor)
            {
                Debug.LogWarning( "Start Ai Battle" );
            }
            foreach (var entry in ArmySettings.TroopPositions)
            {
                //choose our troop to spawn
                string troopToSpawn = randomTroop(entry);
                //get card data for the troop
                Card cardData = cardsList.RetCard(troopToSpawn);

                if (PlayerInfos.Instance)
                {
                    PlayerInfos.Instance.AllCards.RetCard(troopToSpawn);
                }

                // TryParse leaves 0 when Cost is missing or not an integer, which makes the spawn
                // delay 0.
                int troopCost;
                Int32.TryParse(cardData.DataValue("Cost"), out troopCost);

                // Delay grows with cost: cost 4 with EnergySpeed 2 waits 2 seconds, and the
                // default speed 1 makes it 4 seconds.
                float troopSpawnTime = troopCost / PlayerInfos.Instance.MyGeneralStats.RetValueNum("EnergySpeed", 1f);

                if (Application.isEditor)
                    Debug.LogFormat("Will spawn #{0} in {1}s, moving to {2}", troopToSpawn, troopSpawnTime, entry.Position);
                if (!isTutorialBattle)
                {
                    yield return new WaitForSeconds(troopSpawnTime);
                }
                else
                {
                    //spawn our troop real quick only for tutorial
                    yield return new WaitForEndOfFrame();
                }
                // Re-checked after the wait so a stop during the delay prevents this spawn.
                if ( canSpawn )
                {
                    if ( PlayerInfos.Instance )
                    {
                        //our main card
                        Card card = PlayerInfos.Instance.AllCards.RetCard(troopToSpawn);

                        // Entries whose card has no prefab are skipped without spawning.
                        if (!cardData.ResourceObject)
                            continue;

                        //set our rotation
                        var rotation = Quaternion.Euler(0f, 180f, 0f);
                        //change our scale
                        float scale;
                        // Scale comes from the card's Scale value unless UseUnityScale is set to
                        // something other than "0", then from the prefab's x scale; a failed parse
                        // gives 0.
                        if (PlayerInfos.Instance.MyGeneralStats.RetValue("UseUnityScale", "0") == "0")
                        {
                            Single.TryParse(card.DataValue("Scale"), NumberStyles.Float, CultureInfo.InvariantCulture, out scale);
                        }
                        else
                        {
                            scale = card.ResourceObject.transform.localScale.x;
                        }
                        //our editor name for troop
                        string editorname = cardData.ResourceObject + "Editor" + SpawnManager.Instance.SoldiersSpawnedEnemy.Count;
                        //spawn the network object
                        var spawnedTroop = NetworkInstantiate.Instance.InstantiateAtNet("Final Prefabs/" + cardData.ResourceObject.name, TroopSpawnPoint, rotation, editorname, scale);
                        //add our power to army
                        MessageValues mess = new MessageValues();
                        // The troop's cost is added to player 2's army power on all clients.
                        mess.Integers.Add(troopCost);
                        RPCManager.Instance.AddCall(SpawnManager.Instance.transform.name, "AddPowerToArmy2", mess, "All");
                        //get our level for unit
                        int level = PlayerInfos.Instance.MyGeneralStats.RetValueNum("CommonStartingLevel", 1);
                        // Sets the minimum level from rarity: common 1, rare 3, legendary 6, hero
                        // 9 unless general stats override them; other rarities keep the common
                        // value.
                        if (cardData.DataValueNum("Rarity") == 1)
                        {
                            level = PlayerInfos.Instance.MyGeneralStats.RetValueNum("RareStartingLevel", 3);
                        }
                        else if (cardData.DataValueNum("Rarity") == 2)
                        {
                            level = PlayerInfos.Instance.MyGeneralStats.RetValueNum("LegendaryStartingLevel", 6);
                        }
                        else if (cardData.DataValueNum("Rarity") == 3)
                        {
                            level = PlayerInfos.Instance.MyGeneralStats.RetValueNum("HeroStartingLevel", 9);
                        }
                        // Tutorial troops stay at level 1 regardless of rarity.
                        int LevelThisShouldBe = 1;
                        if (!isTutorialBattle)
                        {
                            // A troop id seen earlier in this battle reuses its stored level.
                            if (SpawnIds.Contains(troopToSpawn))
                            {
                                LevelThisShouldBe = SpawnLevel[SpawnIds.IndexOf(troopToSpawn)];
                            }
                            else
                            {
                                // A new troop id draws a level from a range chosen by the layout's
                                // arena; arenas outside 0 to 3 keep 1 before the rarity floor.
                                if (ArmySettings.ArenaId == 0)
                                {
                                    LevelThisShouldBe = GeneralCalls.RandomNum(1, 4);
                                }
                                else if (ArmySettings.ArenaId == 1)
                                {
                                    LevelThisShouldBe = GeneralCalls.RandomNum(4, 7);
                                }
                                else if (ArmySettings.ArenaId == 2)
                                {
                                    LevelThisShouldBe = GeneralCalls.RandomNum(6, 9);
                                }
                                else if (ArmySettings.ArenaId == 3)
                                {
                                    LevelThisShouldBe = GeneralCalls.RandomNum(5, 11);
                                }
                                // The draw never goes below the rarity minimum: a rare card
                                // drawing 2 ends at level 3.
                                LevelThisShouldBe = Mathf.Max(level, LevelThisShouldBe);
                                SpawnIds.Add(troopToSpawn);
                                SpawnLevel.Add(LevelThisShouldBe);
                            }
                        }
                        //send level of this unit to all
                        mess = new MessageValues();
                        mess.Integers.Add(LevelThisShouldBe);
                        RPCManager.Instance.AddCall(spawnedTroop.transform.name, "AssignLevel", mess, "All");
                        //level up the unit
                        mess = new MessageValues();
                        // Health and Damage must parse as invariant-culture floats, otherwise
                        // float.Parse throws and this coroutine stops.
                        float health = float.Parse(card.DataValue("Health"), CultureInfo.InvariantCulture);
                        float Damage = float.Parse(card.DataValue("Damage"), CultureInfo.InvariantCulture);
                        if (isTutorialBattle)
                        {
                            // Tutorial troops are weakened: base damage 100 becomes 70 before
                            // level scaling.
                            health *= 0.7f;
                            Damage *= 0.7f;
                        }
                        spawnedTroop.GetComponent<AiSpawnController>().EnergyCost = troopCost;
                        spawnedTroop.GetComponent<AiSpawnController>().Level = LevelThisShouldBe;
                        // Health and damage both grow by LevelUpDamageMod per level above 1;
                        // damage 100 at level 3 with 1.1 gives 100 × 1.21 = 121.
                        Damage *= Mathf.Pow(PlayerInfos.Instance.MyGeneralStats.RetValueNum("LevelUpDamageMod", 1.1f),
                                    LevelThisShouldBe - 1);
                        health *= Mathf.Pow(PlayerInfos.Instance.MyGeneralStats.RetValueNum("LevelUpDamageMod", 1.1f),
                                    LevelThisShouldBe - 1);
                        // Rounded to whole numbers before being sent.
                        health = Mathf.Round(health);
                        Damage = Mathf.Round(Damage);
                        // Values go into each typed list in a fixed order, which is the layout of
                        // the AssignStats call; reordering changes which stat lands in each slot.
                        mess.Floats.Add(health);
                        mess.Floats.Add(float.Parse(card.DataValue("Speed"), CultureInfo.InvariantCulture));
                        mess.Floats.Add(float.Parse(card.DataValue("Range"), CultureInfo.InvariantCulture));
                        mess.Floats.Add(float.Parse(card.DataValue("Defence"), CultureInfo.InvariantCulture));
                        mess.Floats.Add(float.Parse(card.DataValue("Delay"), CultureInfo.InvariantCulture));
                        mess.Floats.Add(Damage);
                        mess.Strings.Add(card.DataValue("DeathParticle"));
                        mess.Strings.Add(card.DataValue("AbilityId"));
                        mess.Strings.Add(card.DataValue("FeatIds"));
                        // Only the exact lowercase string "true" marks the troop as
                        // area-of-effect.
                        if (card.DataValue("isAoe") == "true")
                        {
                            mess.Booleans.Add(true);
                        }
                        else
                        {
                            mess.Booleans.Add(false);
                        }
                        // Optional values fall back to the given defaults when the card has no
                        // entry for them.
                        mess.Floats.Add(float.Parse(card.DataValue("AoeRange", "1"), CultureInfo.InvariantCulture));
                        mess.Floats.Add(float.Parse(card.DataValue("DeathParticleScale", "1"), CultureInfo.InvariantCulture));
                        mess.Integers.Add(int.Parse(card.DataValue("Projectile_Type", "0")));
                        mess.Integers.Add(int.Parse(card.DataValue("Projectile_Details", "0")));
                        mess.Floats.Add(float.Parse(card.DataValue("Projectile_TravelTime", "0"), CultureInfo.InvariantCulture));

                        RPCManager.Instance.AddCall(editorname, "AssignStats", mess, "All");
                        //assign our go to pos
                        float startScale;
                        // The destination RPC is sent only when both Base Scale and Scale parse;
                        // otherwise the troop gets no target position.
                        if (Single.TryParse(card.DataValue("Base Scale"), NumberStyles.Float, CultureInfo.InvariantCulture, out startScale) &&
                            Single.TryParse(card.DataValue("Scale"), NumberStyles.Float, CultureInfo.InvariantCulture, out scale))
                        {
                            mess = new MessageValues();
                            mess.Vector3s.Add(entry.Position);
                            mess.Floats.Add(startScale);
                            RPCManager.Instance.AddCall(editorname, "AssignGoToPos", mess, "All");
                        }
                        //assign our hp bar to player 2
                        RPCManager.Instance.AddCall(editorname, "AssignItToPlayer2", "All");

                    }
                    else
                    {
                        // Offline path without PlayerInfos: a plain local instance is placed at
                        // the spawn point, facing the default direction.
                        var goToSpawn =
                            Object.Instantiate(cardData.ResourceObject, TroopSpawnPoint, Quaternion.identity);
                        var spawnedUnit = goToSpawn.GetComponent<NavMeshAgent>();
                        // Warp snaps the agent onto the NavMesh at its spawn position before a
                        // destination is set.
                        spawnedUnit.Warp(goToSpawn.transform.position);
                        spawnedUnit.speed = 1;
                        spawnedUnit.SetDestination(entry.Position);
                        // An empty GameObject is left at the entry's target position.
                        var CardsSpawnedHere = new GameObject();
                        CardsSpawnedHere.transform.position = entry.Position;
                    }
                }
            }
        }
        /// <summary>
        /// Weighted pick among the entry's troops; weights 1 and 3 choose the second about 75% of
        /// the time. Troops must not be empty, since an empty list yields null.
        /// </summary>
        private string randomTroop(TroopsToSpawnInfos info)
        {
            var entries = info.Troops; //this array is an unspecified number of entries with weighted values
            return entries.RandomElementByWeight(x => x.Weight).TroopId;
        }

        #endregion

    }
}
