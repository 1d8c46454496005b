// Stand-in for the app's backend server: users and everything they made, kept in memory; content read from Data/.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.Feed;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Messages.Journey;
using QuoteTest.Scripts.Messages.Moods;
using QuoteTest.Scripts.Messages.Playlists;
using QuoteTest.Scripts.Messages.Principles;
using QuoteTest.Scripts.Messages.Topics;
using QuoteTest.Scripts.Messages.UserChallenge;
using QuoteTest.Scripts.Models.Habits;
using static QuoteTest.Scripts.Messages.ApplicationDefinition;
using static QuoteTest.Scripts.Messages.DecisionMakingDefinition;
using static QuoteTest.Scripts.Messages.InboxDefinition;
using static QuoteTest.Scripts.Messages.UserInterestDefinition;
using Mechanics = QuoteTest.Scripts.Messages.AppMechanics.AppMechanics;

namespace QuoteTestServer
{
    /// <summary>
    /// One user of the server and all that is theirs.
    /// </summary>
    public class Acct
    {
        public User User;
        public string Password, DeviceToken;
        public long Reg, LastLogin, LikedId, OwnId, MixId;
        public FeatureStatus Status;
        public PrincipleListMsg Life;
        public List<PrincipleListMsg> Lists = new List<PrincipleListMsg>();
        public List<Quote> Liked = new List<Quote>(), Own = new List<Quote>();
        public List<Playlist> Playlists = new List<Playlist>();
        public List<long> Subscribed = new List<long>(), Saved = new List<long>(), WasSubscribed = new List<long>();
        public List<DailyMixInterestData> MixTags = new List<DailyMixInterestData>();
        public bool MixLiked = true;
        public List<MoodEntryMsg> Moods = new List<MoodEntryMsg>();
        public List<DecisionMakingEntry> Decisions = new List<DecisionMakingEntry>();
        public List<JourneyMilestoneMsg> Journey = new List<JourneyMilestoneMsg>();
        public HashSet<int> Tutorials = new HashSet<int>();
        public FocusPrincipleMsg Focus = new FocusPrincipleMsg();
        public Dictionary<string, double> Interest = new Dictionary<string, double>();
        public int Discipline;
        public SortedDictionary<DateTime, int> DisciplineHistory = new SortedDictionary<DateTime, int>();
        public DailyStreak Streak = new DailyStreak();
        public Dictionary<DateTime, long> ClaimedXp = new Dictionary<DateTime, long>();
        public UserChallengeMsg Challenge;
        public List<(int type, long at)> Actions = new List<(int, long)>();
        public List<InboxMsg> Inbox = new List<InboxMsg>();
        public List<string> Purchases = new List<string>();

        public IEnumerable<PrincipleListMsg> AllLists => Lists.Prepend(Life);
        public IEnumerable<PrincipleMsg> Principles => AllLists.SelectMany(l => l.principles);
        public IEnumerable<HabitMsg> Habits => Principles.SelectMany(p => p.habits);
    }

    public class Post
    {
        public FeedPostMsg Msg;
        public long Source;
        public Dictionary<long, int> Votes = new Dictionary<long, int>();
        public HashSet<long> SavedBy = new HashSet<long>();
    }

    public class Comment
    {
        public FeedPostCommentMsg Msg;
        public Dictionary<long, int> Votes = new Dictionary<long, int>();
    }

    public partial class Backend
    {
        readonly List<Acct> users = new List<Acct>();
        readonly Dictionary<string, Acct> tokens = new Dictionary<string, Acct>();
        readonly List<Post> posts = new List<Post>();
        readonly List<Comment> comments = new List<Comment>();
        readonly List<long> reported = new List<long>();
        readonly List<object> events = new List<object>();
        long lastId = 100000;

        // Read-only content
        readonly Mechanics M;
        readonly JToken mechanicsJson;
        readonly JObject settingsJson;
        readonly List<Topic> Topics;
        readonly List<Playlist> Catalog;
        readonly List<CategoryDefinition> Categories;
        readonly List<PrincipleListMsg> Collections;
        readonly FeatureStatus FreeStatus;
        readonly Dictionary<long, Quote> Quotes = new Dictionary<long, Quote>();

        public Backend(string dataFolder)
        {
            string Read(string name) => File.ReadAllText(Path.Combine(dataFolder, name + ".json"));
            mechanicsJson = JToken.Parse(Read("AppMechanics"));
            M = mechanicsJson.ToObject<Mechanics>();
            Catalog = JsonConvert.DeserializeObject<List<Playlist>>(Read("Playlists"));
            // A quote is written out once; elsewhere {"id": n} stands for it.
            foreach (var q in Catalog.SelectMany(p => p.quotes).Where(q => q.text != null))
                Quotes[q.id] = q;
            foreach (var p in Catalog)
            {
                p.quotes = p.quotes.ConvertAll(q => Quotes[q.id]);
                p.numOfQuotes = p.quotes.Count;
            }
            settingsJson = JObject.Parse(Read("DynamicSettings"));
            Topics = settingsJson["topicsConfig"]["topics"].ToObject<List<Topic>>();
            Topics.ForEach(t => t.playlists = Resolve(t.playlists));
            settingsJson["topicsConfig"]["topics"] = JToken.FromObject(Topics);
            Categories = JsonConvert.DeserializeObject<List<CategoryDefinition>>(Read("Categories"));
            Categories.ForEach(c => c.playlists = Resolve(c.playlists));
            Collections = JsonConvert.DeserializeObject<List<PrincipleListMsg>>(Read("PrincipleLists"));
            FreeStatus = JsonConvert.DeserializeObject<FeatureStatus>(Read("FeatureStatus"));
            Map();
        }

        List<Playlist> Resolve(List<Playlist> refs) => refs?.ConvertAll(r => Catalog.First(p => p.id == r.id)) ?? new List<Playlist>();

        long NewId() => ++lastId;

        static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        static DateTime Today => DateTime.Today;
        static DateTime Day(long ms) => DateTimeOffset.FromUnixTimeMilliseconds(ms).LocalDateTime.Date;
        static long Ms(DateTime local) => new DateTimeOffset(local).ToUnixTimeMilliseconds();

        string Token(Acct me)
        {
            var token = Guid.NewGuid().ToString("N");
            tokens[token] = me;
            return token;
        }

        Acct UserById(long id) => users.Find(u => u.User.id == id);

        // ---- quotes and playlists ----

        Quote FindQuote(long id) => Quotes.TryGetValue(id, out var q) ? q : users.SelectMany(u => u.Own).FirstOrDefault(x => x.id == id);

        Playlist Mine(long id, Acct me, PlaylistType type, string name, List<Quote> quotes) =>
            new Playlist { id = id, type = type, name = name, quotes = quotes, numOfQuotes = quotes.Count, lastTimeUpdated = Now };

        Playlist Liked(Acct me) => Mine(me.LikedId, me, PlaylistType.LikedPlaylist, "Liked quotes", me.Liked);

        Playlist Own(Acct me) => Mine(me.OwnId, me, PlaylistType.OwnQuotes, "My quotes", me.Own);

        /// <summary>
        /// Today's mix: quotes of the chosen topics and authors (and the liked ones), picked anew each day.
        /// </summary>
        Playlist Mix(Acct me)
        {
            var pool = me.MixTags.SelectMany(TagQuotes).Concat(me.MixLiked ? me.Liked : Enumerable.Empty<Quote>()).Distinct().ToList();
            if (pool.Count == 0)
                pool = Catalog.First(p => p.type == PlaylistType.TopQuotes).quotes;
            var random = new Random((int)(Today.Ticks / TimeSpan.TicksPerDay + me.User.id));
            var mix = Mine(me.MixId, me, PlaylistType.DailyMix, "Daily mix", pool.OrderBy(_ => random.Next()).Take(10).ToList());
            mix.refreshTimestamp = Ms(Today.AddDays(1));
            return mix;
        }

        IEnumerable<Quote> TagQuotes(DailyMixInterestData tag) => tag.type == 2
            ? Quotes.Values.Where(q => q.author == tag.name)
            : Topics.Where(t => t.name == tag.name).SelectMany(t => t.playlists).SelectMany(p => p.quotes);

        Playlist FindPlaylist(long id, Acct me) =>
            Catalog.FirstOrDefault(p => p.id == id) ?? users.SelectMany(u => u.Playlists).FirstOrDefault(p => p.id == id) ??
            (me == null ? null : id == me.LikedId ? Liked(me) : id == me.OwnId ? Own(me) : id == me.MixId ? Mix(me) : null);

        List<Playlist> Similar(Playlist p) => Catalog.Where(x => x.id != p?.id && x.type == (p?.type ?? PlaylistType.TopQuotes)).Take(3).ToList();

        /// <summary>
        /// Free users get every other catalog playlist, the other half on alternate days; their own playlists always.
        /// </summary>
        List<long> Unlocked(Acct me) => Catalog.Where((p, i) => i % 2 == (int)(Today.Ticks / TimeSpan.TicksPerDay % 2)).Select(p => p.id)
            .Concat(me == null ? new long[0] : me.Playlists.Select(p => p.id).Concat(new[] { me.LikedId, me.OwnId, me.MixId })).ToList();

        static Playlist Radio(string name, IEnumerable<Quote> quotes) =>
            new Playlist { type = PlaylistType.QuoteRadio, name = name, quotes = quotes.Distinct().Take(15).ToList(), numOfQuotes = Math.Min(15, quotes.Distinct().Count()) };

        string QuoteMaster(long quoteId) => Catalog.FirstOrDefault(p => p.type == PlaylistType.CoreValuePlaylist && p.quotes.Any(q => q.id == quoteId))?.name;

        // ---- principles, habits, interests ----

        string Master(string coreValue) =>
            M.coreValueGraphData.GetMasterValue(coreValue) ?? M.coreValueGraphData.GetMasterValueData(coreValue)?.masterCoreValue;

        UserInterestMsg Interests(Acct me) => new UserInterestMsg
        {
            interests = M.coreValueGraphData.graph.ConvertAll(g => new OneInterestData
            {
                masterCoreValue = g.masterCoreValue,
                score = Math.Max(M.lifeChartSettings.principleMinValue, me.Principles.Count(p => Master(p.coreValue) == g.masterCoreValue) * M.lifeChartSettings.principleValue)
                        + me.Interest.GetValueOrDefault(g.masterCoreValue)
            })
        };

        InterestUpdateResponse Bump(Acct me, IEnumerable<(string master, double value)> changes)
        {
            var diff = changes.Where(c => c.master != null && c.value != 0).GroupBy(c => c.master)
                .Select(g => new OneInterestData { masterCoreValue = g.Key, score = g.Sum(c => c.value) }).ToList();
            if (diff.Count == 0)
                return null;
            diff.ForEach(d => me.Interest[d.masterCoreValue] = me.Interest.GetValueOrDefault(d.masterCoreValue) + d.score);
            return new InterestUpdateResponse { userInterest = Interests(me), diff = new UserInterestMsg { interests = diff } };
        }

        InterestUpdateResponse Bump(Acct me, string master, double value) => Bump(me, new[] { (master, value) });

        PrincipleMsg FindPrinciple(Acct me, long id) => me.Principles.FirstOrDefault(p => p.id == id);

        PrincipleListMsg FindList(Acct me, long id) => me.AllLists.FirstOrDefault(l => l.id == id);

        PrincipleMsg NewPrinciple(Acct me, PrincipleListMsg list, string title, string coreValue)
        {
            var p = new PrincipleMsg
            {
                id = NewId(), title = title, coreValue = coreValue, userId = me.User.id, createdTimestamp = Now,
                reflections = new List<PrincipleReflectionMsg>(), habits = new List<HabitMsg>()
            };
            list.principles.Insert(0, p);
            return p;
        }

        HabitMsg NewHabit(Acct me, PrincipleMsg principle, HabitMsg from)
        {
            var h = new HabitMsg
            {
                id = NewId(), createdTimestamp = Now, name = from.name, icon = from.icon, trigger = from.trigger,
                principleId = principle.id, frequencyNumber = Math.Max(1, from.frequencyNumber), frequencyUnit = Math.Max(1, from.frequencyUnit),
                reminderDays = from.reminderDays, habitType = from.habitType == 0 ? HabitWrapper.HabitTypeDefault : from.habitType,
                reminders = from.reminders ?? new List<ReminderTimeMsg>(), reminderMessage = from.reminderMessage,
                level = M.habitSettings.GetLevelBasedOnStreak(0).level, habitChecks = new List<HabitCheckMsg>(), notes = new List<HabitNoteMsg>()
            };
            principle.habits.Add(h);
            return h;
        }

        (HabitMsg habit, PrincipleMsg principle) FindHabit(Acct me, long id)
        {
            var p = me.Principles.FirstOrDefault(x => x.habits.Any(h => h.id == id));
            return (Need(p?.habits.Find(h => h.id == id)), p);
        }

        static DateTime PeriodStart(DateTime d, int unit) =>
            unit == FrequencyUnitTypes.Week ? d.Date.AddDays(-(((int)d.DayOfWeek + 6) % 7)) : unit == FrequencyUnitTypes.Month ? new DateTime(d.Year, d.Month, 1) : d.Date;

        static DateTime PeriodAfter(DateTime p, int unit, int n) =>
            unit == FrequencyUnitTypes.Week ? p.AddDays(7 * n) : unit == FrequencyUnitTypes.Month ? p.AddMonths(n) : p.AddDays(n);

        static int ChecksIn(HabitMsg h, DateTime period) => h.habitChecks.Count(c => PeriodStart(c.date.ToDateTime(), h.frequencyUnit) == period);

        /// <summary>
        /// Today's score, and the streak counted back from the checks: daily habits count completed due days,
        /// weekly and monthly ones their checks up to the goal, until a past period fell short.
        /// </summary>
        void Refresh(HabitMsg h)
        {
            int unit = h.frequencyUnit, streak = 0;
            var current = PeriodStart(Today, unit);
            h.currentScore = ChecksIn(h, current);
            for (var p = current; p >= PeriodStart(Day(h.createdTimestamp), unit); p = PeriodAfter(p, unit, -1))
            {
                if (unit == FrequencyUnitTypes.Day && h.reminderDays != 0 && !HabitUtil.IsActiveOnDay(h.reminderDays, p.DayOfWeek))
                    continue;
                var n = ChecksIn(h, p);
                streak += unit == FrequencyUnitTypes.Day ? (n >= h.frequencyNumber ? 1 : 0) : Math.Min(n, h.frequencyNumber);
                if (n < h.frequencyNumber && p != current)
                    break;
            }
            h.currentStreak = streak;
            h.level = Math.Max(h.level, M.habitSettings.GetLevelBasedOnStreak(streak).level);
        }

        void AddDiscipline(Acct me, int points)
        {
            me.Discipline += points;
            me.DisciplineHistory[Today] = me.Discipline;
        }

        // ---- feed ----

        static int Score(Dictionary<long, int> votes) => votes.Values.Sum(v => v == FeedPostWrapper.VoteUpFlag ? 1 : v == FeedPostWrapper.VoteDownFlag ? -1 : 0);

        static void Vote(Dictionary<long, int> votes, long userId, int flag)
        {
            if (votes.GetValueOrDefault(userId) == flag)
                votes.Remove(userId);
            else
                votes[userId] = flag;
        }

        FeedPostMsg View(Post p, Acct me)
        {
            var m = As<FeedPostMsg>(p.Msg);
            m.voteFlag = me == null ? 0 : p.Votes.GetValueOrDefault(me.User.id);
            m.numVotes = Score(p.Votes);
            m.numComments = comments.Count(c => c.Msg.postId == p.Msg.id && !c.Msg.deleted);
            return m;
        }

        FeedPostCommentMsg View(Comment c, Acct me)
        {
            var m = As<FeedPostCommentMsg>(c.Msg);
            m.voteFlag = me == null ? 0 : c.Votes.GetValueOrDefault(me.User.id);
            m.numVotes = Score(c.Votes);
            m.myComments = comments.Where(x => x.Msg.parentCommentId == c.Msg.id).Select(x => View(x, me)).ToList();
            return m;
        }

        Post AddPost(Acct me, int type, long source, string text, Action<FeedPostMsg> fill)
        {
            var post = new Post { Source = source, Msg = new FeedPostMsg { id = NewId(), postType = type, ReflectionText = text, userMsg = me.User, submittedTimestamp = Now } };
            fill(post.Msg);
            posts.Add(post);
            return post;
        }

        /// <summary>
        /// Keeps the feed post of a note or reflection in line with it: made when public, gone when not.
        /// </summary>
        void SyncPost(Acct me, int type, long source, bool isPublic, string text, Action<FeedPostMsg> fill)
        {
            var post = posts.Find(p => p.Msg.postType == type && p.Source == source);
            if (!isPublic)
                posts.Remove(post);
            else if (post != null)
                post.Msg.ReflectionText = text;
            else
                AddPost(me, type, source, text, fill);
        }

        long CommunityScore(Acct u) =>
            posts.Where(p => p.Msg.userMsg.id == u.User.id).Sum(p => Score(p.Votes)) + comments.Where(c => c.Msg.owner.id == u.User.id).Sum(c => Score(c.Votes));

        AccountInfo Account(Acct u) => new AccountInfo
        {
            userMsg = u.User, communityScore = CommunityScore(u), quotesAdded = u.Own.Count, principlesAdded = u.Principles.Count(),
            userInterestMsg = Interests(u), lifePrinciples = u.Life.principles
        };

        // ---- challenge ----

        UserChallengeMsg Challenge(Acct me)
        {
            var cs = M.challengeSettings;
            var c = me.Challenge;
            if (c == null || c.endTimestamp <= Now)
            {
                var failed = c != null && c.completedSubTasks < c.totalSubTasks;
                me.Challenge = c = new UserChallengeMsg
                {
                    startTimestamp = Now, endTimestamp = Ms(Today.AddDays(7)), xpReward = 50,
                    numberOfFinishedChallenges = (c?.numberOfFinishedChallenges ?? 0) + (failed ? 1 : 0),
                    numberOfCompletedChallenges = c?.numberOfCompletedChallenges ?? 0,
                    discipline = c == null ? (cs.minDiscipline + cs.maxDiscipline) / 2 : Math.Clamp(c.discipline + (failed ? cs.disciplineDiffOnFail : 0), cs.minDiscipline, cs.maxDiscipline),
                    tasks = cs.taskDescriptions.ConvertAll(t => new UserTaskMsg { type = t.Type, maxProgress = 1 })
                };
            }
            c.tasks.ForEach(t => t.progress = Math.Min(t.maxProgress, me.Actions.Count(a => a.type == t.type && a.at >= c.startTimestamp)));
            c.completedSubTasks = c.tasks.Count(t => t.progress >= t.maxProgress);
            c.totalSubTasks = c.tasks.Count;
            return c;
        }

        // ---- session ----

        LoginResponse Session(Acct me)
        {
            me.Habits.ToList().ForEach(Refresh);
            var settings = M.disciplineSettings;
            var goalStart = Day(me.Reg).AddDays((Today - Day(me.Reg)).Days / 30 * 30);
            var mood = me.Principles.FirstOrDefault(p => p.habits.Any(h => h.habitType == HabitWrapper.HabitTypeMood));
            return new LoginResponse
            {
                user = me.User, loginStatus = LoginResponse.SuccessfulLogin,
                likedQuotesPlaylist = Liked(me), dailyMix = Mix(me), unlockedPlaylistIds = Unlocked(me),
                library = new Library
                {
                    ownQuotesPlaylist = Own(me), userPlaylists = me.Playlists,
                    subscribedPlaylists = me.Subscribed.Select(id => FindPlaylist(id, me)).Where(p => p != null).ToList(),
                    savedPlaylists = me.Saved.Select(id => FindPlaylist(id, me)).Where(p => p != null).ToList()
                },
                featureStatus = me.Status, activeLiveEvents = new List<EventDefiniton>(),
                uncompletedTutorialSteps = Enum.GetValues<QuoteTest.Scripts.Models.TutorialStepType>().Select(t => (int)t).Where(t => !me.Tutorials.Contains(t)).ToList(),
                enabledDailyMixPersonalisation = true, lifePrinciples = me.Life, myPrincipleLists = me.Lists,
                dailyStreakData = me.Streak, focusPrincipleMsg = me.Focus, userInterestMsg = Interests(me), userChallengeMsg = Challenge(me),
                hallOfFame = Collections, unlockContentNextRefreshTimestamp = Ms(Today.AddDays(1)),
                claimedDailyExperience = me.ClaimedXp.GetValueOrDefault(Today), lastLoginTimestamp = me.LastLogin,
                lastInboxMessageTimestamp = me.Inbox.Select(m => m.createdTimestamp).DefaultIfEmpty().Max(), registrationTimestamp = me.Reg,
                userMood = new MoodMsg { userPrinciple = mood, entries = me.Moods }, journeyMsg = new JourneyMsg { allMilestones = me.Journey },
                userDiscipline = new QuoteTest.Scripts.Models.Discipline.DisciplineDefinition.UserDiscipline
                {
                    currentDate = DateMsg.FromDate(Today), disciplinePoints = me.Discipline, history = DisciplineHistory(me, DateTime.MinValue, Today),
                    currentGoal = new QuoteTest.Scripts.Models.Discipline.DisciplineDefinition.DisciplineGoalMsg
                    {
                        id = goalStart.Ticks, goalStart = settings.startGoal, goalEnd = settings.endGoal, lowStart = settings.lowStart, lowEnd = settings.lowEnd,
                        disciplinePointsSnapshot = me.DisciplineHistory.Where(h => h.Key <= goalStart).Select(h => h.Value).DefaultIfEmpty(settings.startDiscipline).Last(),
                        startDate = DateMsg.FromDate(goalStart), endDate = DateMsg.FromDate(goalStart.AddDays(30))
                    }
                }
            };
        }

        List<QuoteTest.Scripts.Models.Discipline.DisciplineDefinition.DisciplineHistory> DisciplineHistory(Acct me, DateTime from, DateTime to) =>
            me.DisciplineHistory.Where(h => h.Key >= from && h.Key <= to)
                .Select(h => new QuoteTest.Scripts.Models.Discipline.DisciplineDefinition.DisciplineHistory { disciplinePoints = h.Value, dateSnapshot = DateMsg.FromDate(h.Key) }).ToList();

        Acct Register(LoginRequest q)
        {
            var me = new Acct
            {
                User = new User { id = NewId(), username = q.username }, Reg = Now, LikedId = NewId(), OwnId = NewId(), MixId = NewId(),
                Status = As<FeatureStatus>(FreeStatus), Discipline = M.disciplineSettings.startDiscipline, DeviceToken = q.deviceToken,
                Life = new PrincipleListMsg { id = NewId(), type = 1, title = "Life principles", image = "life", createdTimestamp = Now, principles = new List<PrincipleMsg>() }
            };
            me.LastLogin = me.Reg;
            me.DisciplineHistory[Today] = me.Discipline;
            users.Add(me);
            var info = q.registrationInfo;
            me.MixTags = (info.chosenTopics ?? new List<long>()).Select(id => Topics.Find(t => t.id == id)).Where(t => t != null)
                .Select(t => new DailyMixInterestData { type = 1, name = t.name }).ToList();
            var packs = (info.principlePacks ?? new List<PrinciplePack>()).ToList();
            if (info.addedPrinciple != null)
                packs.Insert(0, new PrinciplePack { principle = info.addedPrinciple, habits = info.habit == null ? null : new List<HabitMsg> { info.habit } });
            foreach (var pack in packs)
            {
                var p = NewPrinciple(me, me.Life, pack.principle.title, pack.principle.coreValue);
                pack.habits?.ForEach(h => NewHabit(me, p, h));
            }
            me.Focus = new FocusPrincipleMsg { currentPrincipleId = me.Life.principles.FirstOrDefault()?.id ?? 0, focusType = M.focusPrincipleSettings?.possibleTypes?.FirstOrDefault()?.type ?? 0 };
            me.Journey = M.journeySettings.chapters.SelectMany(c => c.milestones.Select(m => new JourneyMilestoneMsg
            {
                id = NewId(), type = m.milestoneType, firstParam = m.firstParameter, secondParam = m.secondParameter, chapterNumber = c.number, milestoneNumber = m.milestoneNumber
            })).ToList();
            if (info.skippedTutorial)
                me.Tutorials.UnionWith(Enum.GetValues<QuoteTest.Scripts.Models.TutorialStepType>().Select(t => (int)t));
            return me;
        }

        void OnLogin(Acct me)
        {
            var last = Day(me.Streak.lastClaimedTimestamp);
            if (last == Today.AddDays(-1))
                me.Streak.currentDailyStreak++;
            else if (last != Today)
            {
                me.Streak.prevDailyStreak = me.Streak.currentDailyStreak;
                me.Streak.currentDailyStreak = 1;
            }
            me.Streak.maxDailyStreak = Math.Max(me.Streak.maxDailyStreak, me.Streak.currentDailyStreak);
            me.Streak.canSkipStreak = me.Streak.prevDailyStreak > 0;
            me.Streak.lastClaimedTimestamp = Now;
        }
    }
}
