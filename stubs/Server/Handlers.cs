// Stand-in for the app's backend server: one handler per URL the app sends, each answer computed from the request and the state.
using Newtonsoft.Json.Linq;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.DynamicSettings;
using QuoteTest.Scripts.Messages.Feed;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Messages.Journey;
using QuoteTest.Scripts.Messages.Moods;
using QuoteTest.Scripts.Messages.Playlists;
using QuoteTest.Scripts.Messages.Principles;
using QuoteTest.Scripts.Messages.UserChallenge;
using QuoteTest.Scripts.Messages.WisdomsCorner;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Principles;
using static QuoteTest.Scripts.Messages.AnalyticsDefinition;
using static QuoteTest.Scripts.Messages.ApplicationDefinition;
using static QuoteTest.Scripts.Messages.CheatDefinition;
using static QuoteTest.Scripts.Messages.DecisionMakingDefinition;
using static QuoteTest.Scripts.Messages.InboxDefinition;
using static QuoteTest.Scripts.Messages.LeaderboardsDefinition;
using static QuoteTest.Scripts.Messages.Payments.AndroidPayments;
using static QuoteTest.Scripts.Messages.Payments.ApplePayments;
using static QuoteTest.Scripts.Messages.ProgressionDefinition;
using static QuoteTest.Scripts.Messages.TutorialDefinition;
using static QuoteTest.Scripts.Messages.UserInterestDefinition;
using static QuoteTest.Scripts.Models.Discipline.DisciplineDefinition;

namespace QuoteTestServer
{
    public partial class Backend
    {
        const StringComparison NoCase = StringComparison.OrdinalIgnoreCase;

        void Map()
        {
            // ---- settings, account ----
            On<GetDynamicSettingsRequest>(GetDynamicSettingsRequest.Url, (q, r) =>
            {
                var answer = (JObject)settingsJson.DeepClone();
                answer["settings"]["mainServerAddress"] = r.Host;
                return answer;
            });
            On<GetAppmechanicsRequest>(GetAppmechanicsRequest.Url, (q, r) => new JObject { ["settings"] = mechanicsJson });
            On<LoginRequest>(LoginRequest.Url, (q, r) =>
            {
                var me = !string.IsNullOrEmpty(q.email) ? users.Find(u => string.Equals(u.User.email, q.email, NoCase) && u.Password == q.password)
                    : q.registrationInfo != null ? Register(q) : UserById(q.userId);
                if (me == null)
                    return new LoginResponse { loginStatus = LoginResponse.NeedToRegister };
                if (q.registrationInfo == null)
                    me.LastLogin = Now;
                me.DeviceToken = q.deviceToken ?? me.DeviceToken;
                OnLogin(me);
                r.NewToken = Token(me);
                return Session(me);
            });
            On<LogoutRequest>(LogoutRequest.Url, (q, r) => new LogoutResponse { status = r.me == null ? "unknown" : "ok" });
            On<UpdateDeviceTokenRequest>(UpdateDeviceTokenRequest.Url, (q, r) =>
            {
                r.Me.DeviceToken = q.deviceToken;
                return new UpdateDeviceTokenResponse { status = "ok" };
            });
            On<GetAccountInfoRequest>(GetAccountInfoRequest.Url, (q, r) => As<GetAccountInfoResponse>(Account(Need(UserById(q.userId)))));
            // The stand-in offers no gift, so claiming one changes nothing.
            On<ClaimGiftRequest>(ClaimGiftRequest.Url, (q, r) => new ClaimGiftResponse { featureStatus = r.Me.Status });
            On<SecureAccountRequest>(SecureAccountRequest.Url, (q, r) =>
            {
                if (string.IsNullOrEmpty(q.email) || string.IsNullOrEmpty(q.password))
                    return new SecureAccountResponse { error = "Email and password are needed." };
                if (users.Any(u => u != r.Me && string.Equals(u.User.email, q.email, NoCase)))
                    return new SecureAccountResponse { error = "This email is already used." };
                r.Me.User.email = q.email;
                r.Me.Password = q.password;
                return new SecureAccountResponse { success = true };
            });
            On<EditUsernameRequest>(EditUsernameRequest.Url, (q, r) =>
            {
                if (string.IsNullOrWhiteSpace(q.newUsername))
                    return new EditUsernameResponse();
                r.Me.User.username = q.newUsername.Trim();
                return new EditUsernameResponse { success = true };
            });
            On<GetDailyStreakBackRequest>(GetDailyStreakBackRequest.Url, (q, r) =>
            {
                var s = r.Me.Streak;
                if (s.canSkipStreak)
                {
                    s.currentDailyStreak += s.prevDailyStreak;
                    s.maxDailyStreak = Math.Max(s.maxDailyStreak, s.currentDailyStreak);
                    s.prevDailyStreak = 0;
                    s.canSkipStreak = false;
                }
                return new GetDailyStreakBackResponse { newStreak = s.currentDailyStreak };
            });
            On<FinishTutorialRequest>(FinishTutorialRequest.Url, (q, r) =>
            {
                r.Me.Tutorials.Add(q.tutorialId);
                return new FinishTutorialResponse();
            });
            On<ClientEventRequest>(ClientEventRequest.Url, (q, r) => Record(q, new BatchClientEventResponse()));
            On<BatchClientEventRequest>(BatchClientEventRequest.Url, (q, r) => Record(q, new BatchClientEventResponse()));
            On<SendAttributionDataRequest>(SendAttributionDataRequest.Url, (q, r) => Record(q, new SendAttributionDataResponse { status = 1 }));
            // The developers' cheat grants nothing here: premium comes only from a purchase.
            On<BecomePremiumRequest>(BecomePremiumRequest.Url, (q, r) => new BecomePremiumResponse { featureStatus = r.Me.Status });

            // ---- payments: a purchase the app reports from the store counts; nothing else does ----
            On<PurchaseProductRequest>(PurchaseProductRequest.Url, (q, r) =>
            {
                var me = r.Me;
                if (string.IsNullOrEmpty(q.purchaseToken) || !settingsJson["settings"]["PaymentOffers"].Any(o => (string)o["Id"] == q.productId))
                    return new PurchasedSubscriptionResponse { status = 0, featureStatus = me.Status };
                me.Purchases.Add(q.productId + " " + q.purchaseToken);
                var s = me.Status;
                s.premium = s.wasPremium = s.unlockedAll = s.hasFullSearch = s.canOpenAuthorFromQuote = s.showQuotesForLockedPlaylists = true;
                s.selectedProductId = q.productId;
                s.maxNumberOfLikedQuotes = s.maxNumberOfCreatedQuotes = s.maxNumberActivePlaylists = 1000;
                return new PurchasedSubscriptionResponse { status = 1, featureStatus = s };
            });
            On<PurchasedSubscriptionRequest>(PurchasedSubscriptionRequest.Url, (q, r) =>
                new PurchasedSubscriptionResponse { status = 0, featureStatus = r.Me.Status, isRestored = q.isRestored });

            // ---- quotes ----
            On<CreateQuoteRequest>(CreateQuoteRequest.Url, (q, r) =>
            {
                var quote = Need(q.quote);
                quote.id = NewId();
                r.Me.Own.Insert(0, quote);
                return new CreateQuoteResponse { quote = quote };
            });
            On<EditQuoteRequest>(EditQuoteRequest.Url, (q, r) =>
            {
                var quote = Need(r.Me.Own.Find(x => x.id == q.quote?.id));
                quote.text = q.quote.text;
                quote.author = q.quote.author;
                quote.authorOccupation = q.quote.authorOccupation;
                return new EditQuoteResponse { quote = quote };
            });
            On<DeleteQuoteRequest>(DeleteQuoteRequest.Url, (q, r) =>
            {
                r.Me.Own.RemoveAll(x => x.id == q.quoteId);
                r.Me.Playlists.ForEach(p => Count(p, p.quotes.RemoveAll(x => x.id == q.quoteId)));
                return new DeleteQuoteResponse();
            });
            On<GetFullQuoteRequest>(GetFullQuoteRequest.Url, (q, r) => new GetFullQuoteResponse { quote = FindQuote(q.quoteId) });
            On<ReportQuoteRequest>(ReportQuoteRequest.Url, (q, r) =>
            {
                reported.Add(q.quoteId);
                return new ReportQuoteResponse();
            });
            On<SaveQuoteRequest>(SaveQuoteRequest.Url, (q, r) =>
            {
                var me = r.Me;
                var quote = Need(FindQuote(q.quoteId));
                var answer = new SaveQuoteResponse { status = "ok" };
                if (q.liked && !me.Liked.Contains(quote))
                {
                    me.Liked.Insert(0, quote);
                    quote.likes++;
                    answer.interestUpdateResponse = Bump(me, QuoteMaster(quote.id), M.lifeChartSettings.quoteLikedValue);
                }
                else if (!q.liked && me.Liked.Remove(quote))
                    quote.likes--;
                return answer;
            });
            On<GetQuoteRadioRequest>(GetQuoteRadioRequest.Url, (q, r) =>
            {
                var quote = Need(FindQuote(q.quoteId));
                var related = Catalog.Where(p => p.quotes.Contains(quote)).ToList();
                return new GetQuoteRadioResponse { playlist = Radio("Quote radio", related.SelectMany(p => p.quotes).Prepend(quote)), recommendedPlaylists = related.Take(3).ToList() };
            });
            On<GetRecommendedRequest>(GetRecommendedRequest.Url, (q, r) => new GetRecommendedResponse
            {
                quotes = (q.topic != null || q.author != null ? TagQuotes(new DailyMixInterestData { type = q.topic != null ? 1 : 2, name = q.topic ?? q.author }) : Quotes.Values)
                    .Distinct().Take(20).ToList()
            });
            On<GetFriendLikedQuotesRequest>(GetFriendLikedQuotesRequest.Url, (q, r) => new GetFriendLikedQuotesResponse { quotes = Need(UserById(q.userId)).Liked });
            On<SearchRequest>(SearchRequest.Url, (q, r) =>
            {
                bool Has(string text) => text != null && text.Contains(q.searchQuery ?? "", NoCase);
                var found = Catalog.Where(p => Has(p.name) || Has(p.author) || Has(p.description)).ToList();
                return new SearchResposne
                {
                    authors = found.Where(p => p.type == PlaylistType.Author).ToList(), books = found.Where(p => p.type == PlaylistType.BookPlaylist).ToList(),
                    playlists = found.Where(p => p.type != PlaylistType.Author && p.type != PlaylistType.BookPlaylist).ToList(),
                    quotes = Quotes.Values.Where(x => Has(x.text) || Has(x.author)).Take(30).ToList()
                };
            });

            // ---- playlists ----
            On<GetPlaylistQuotesRequest>(GetPlaylistQuotesRequest.Url, (q, r) =>
            {
                var p = Need(FindPlaylist(q.playlistId, r.me));
                return new GetPlaylistQuotesResponse { playlist = p, recommendedPlaylists = Similar(p) };
            });
            On<GetFullPlaylistRequest>(GetFullPlaylistRequest.Url, (q, r) => new GetFullPlaylistResponse { playlist = FindPlaylist(q.playlistId, r.me) });
            On<CreateTagPlaylistRequest>(CreateTagPlaylistRequest.Url, (q, r) =>
            {
                var tag = new DailyMixInterestData { type = q.authorTag != null ? 2 : 1, name = q.authorTag ?? q.topicTag };
                var p = Mine(NewId(), r.Me, PlaylistType.TagPlaylist, tag.name, TagQuotes(tag).Distinct().ToList());
                r.Me.Playlists.Add(p);
                return new CreateTagPlaylistResponse { createdPlaylist = p };
            });
            On<SubscribePlaylistRequest>(SubscribePlaylistRequest.Url, (q, r) =>
            {
                var me = r.Me;
                var p = Need(FindPlaylist(q.playlistId, me));
                me.Subscribed.Remove(p.id);
                if (q.unscubscribe)
                    me.WasSubscribed.Add(p.id);
                else if (me.Subscribed.Count >= me.Status.maxNumberActivePlaylists && !me.Status.premium)
                    return new SubscribePlaylistResponse();
                else
                    me.Subscribed.Insert(0, p.id);
                return new SubscribePlaylistResponse { playlist = p };
            });
            On<FollowPlaylistRequest>(FollowPlaylistRequest.Url, (q, r) =>
            {
                r.Me.Saved.Remove(q.playlistId);
                if (!q.unfollow)
                    r.Me.Saved.Add(Need(FindPlaylist(q.playlistId, r.Me)).id);
                return new FollowPlaylistResponse();
            });
            On<CreatePlaylistRequest>(CreatePlaylistRequest.Url, (q, r) =>
            {
                var p = Need(q.playlist);
                p.id = NewId();
                p.type = PlaylistType.Custom;
                p.quotes ??= new List<Quote>();
                Count(p, 0);
                r.Me.Playlists.Add(p);
                return new CreatePlaylistResponse { playlist = p };
            });
            On<EditPlaylistRequest>(EditPlaylistRequest.Url, (q, r) =>
            {
                var p = Need(r.Me.Playlists.Find(x => x.id == q.playlist?.id));
                p.name = q.playlist.name;
                p.description = q.playlist.description;
                p.shortDescription = q.playlist.shortDescription;
                p.imageId = q.playlist.imageId;
                return new EditPlaylistResponse();
            });
            On<AddQuotesToPlaylistRequest>(AddQuotesToPlaylistRequest.Url, (q, r) =>
            {
                var (list, p) = QuotesOf(r.Me, q.playlistId);
                foreach (var quote in (q.quotes ?? new List<Quote>()).Select(x => FindQuote(x.id) ?? x).Where(x => !list.Contains(x)))
                    list.Add(quote);
                Count(p, 0);
                return new AddQuotesToPlaylistResponse();
            });
            On<DeleteQuoteFromPlaylistRequest>(DeleteQuoteFromPlaylistRequest.Url, (q, r) =>
            {
                var (list, p) = QuotesOf(r.Me, q.playlistId);
                Count(p, list.RemoveAll(x => x.id == q.quoteId));
                return new DeleteQuoteFromPlaylistResponse();
            });
            On<DeletePlaylistRequest>(DeletePlaylistRequest.Url, (q, r) =>
            {
                r.Me.Playlists.RemoveAll(p => p.id == q.playlistId);
                r.Me.Subscribed.Remove(q.playlistId);
                r.Me.Saved.Remove(q.playlistId);
                return new DeletePlaylistResponse();
            });
            On<GetAuthorQuotesRequest>(GetAuthorQuotesRequest.Url, (q, r) =>
            {
                var p = Author(q.author);
                return new GetAuthorQuotesResponse { playlist = p, recommendedPlaylists = Similar(p) };
            });
            On<GetAuthorRadioPlaylistRequest>(GetAuthorRadioPlaylistRequest.Url, (q, r) =>
            {
                var own = Author(q.author).quotes;
                var related = Catalog.Where(p => p.type != PlaylistType.Author && p.quotes.Intersect(own).Any()).ToList();
                return new GetAuthorRadioPlaylistResponse { playlist = Radio(q.author + " radio", own.Concat(related.SelectMany(p => p.quotes))), recommendedPlaylists = related.Take(3).ToList() };
            });
            On<GetDailyMixPersonalizationRequest>(GetDailyMixPersonalizationRequest.Url, (q, r) => new GetDailyMixPersonalizationResponse
            {
                myTags = r.Me.MixTags, includeLiked = r.Me.MixLiked, updatesLeft = 3, nextUpdateRefreshTime = Ms(Today.AddDays(1)), maxTagsForFree = 3, maxTagsForPremium = 10,
                poolOfTags = Topics.Select(t => new DailyMixInterestData { type = 1, name = t.name })
                    .Concat(Catalog.Where(p => p.type == PlaylistType.Author).Select(p => new DailyMixInterestData { type = 2, name = p.author ?? p.name })).ToList()
            });
            On<UpdateDailyMixPersonalizationRequest>(UpdateDailyMixPersonalizationRequest.Url, (q, r) =>
            {
                var me = r.Me;
                me.MixTags = q.shouldRemove ? new List<DailyMixInterestData>() : (q.newTags ?? new List<DailyMixInterestData>()).Take(me.Status.premium ? 10 : 3).ToList();
                if (!q.shouldRemove)
                    me.MixLiked = q.includeLiked;
                return new UpdateDailyMixPersonalizationResponse { dailyMix = Mix(me) };
            });

            // ---- wisdom corner, core values ----
            On<GetWisdomCornerRecommendationsRequest>(GetWisdomCornerRecommendationsRequest.Url, (q, r) => new GetWisdomCornerRecommendationsResponse
            {
                categoryDefinitions = Categories, unlockedPlaylistIds = Unlocked(r.me), unlockedContentNextRefreshTimestamp = Ms(Today.AddDays(1))
            });
            On<GetWisdomCornerSearchContentRequest>(GetWisdomCornerSearchContentRequest.Url, (q, r) => new GetWisdomCornerSearchContentResponse { searchPageContent = SearchPage() });
            On<GetRecommendedPlaylistForActiveRequest>(GetRecommendedPlaylistForActiveRequest.Url, (q, r) => new GetRecommendedPlaylistForActiveResponse
            {
                playlists = Catalog.Where(p => !r.Me.Subscribed.Contains(p.id) && p.type != PlaylistType.CoreValuePlaylist).Take(5).ToList(),
                previouslyActive = r.Me.WasSubscribed.Distinct().Where(id => !r.Me.Subscribed.Contains(id)).Select(id => FindPlaylist(id, r.Me)).Where(p => p != null).ToList()
            });
            On<GetWisdomsCornerRequest>(GetWisdomsCornerRequest.Url, (q, r) => new GetWisdomsCornerResponse
            {
                wisdomsCorner = new WisdomsCornerMessage { categories = Categories, searchPageContent = SearchPage(), unlockedPlaylistIds = Unlocked(r.me) }
            });
            On<GetRecommendedCoreValueQuotesRequest>(GetRecommendedCoreValueQuotesRequest.Url, (q, r) => new GetRecommendedCoreValueQuotesResponse
            {
                playlist = Catalog.FirstOrDefault(p => p.type == PlaylistType.CoreValuePlaylist && string.Equals(p.name, Master(q.mainCoreValue) ?? q.mainCoreValue, NoCase))
            });
            On<GetHallOfFameRequest>(GetHallOfFameRequest.Url, (q, r) => new GetHallOfFameResponse { principleLists = Collections });

            // ---- principles ----
            On<CreatePrincipleRequest>(CreatePrincipleRequest.Url, (q, r) =>
            {
                var me = r.Me;
                var p = NewPrinciple(me, FindList(me, q.principleListId) ?? me.Life, q.title, q.coreValue);
                if (FindQuote(q.quoteId) is Quote quote)
                    p.reflections.Add(Attach(p, quote));
                me.Actions.Add(((int)QuoteTest.Scripts.Messages.AppMechanics.ChallengeTaskType.CreatePrinciple, Now));
                return new CreatePrincipleResponse { principle = p };
            });
            On<DeletePrincipleRequest>(DeletePrincipleRequest.Url, (q, r) =>
            {
                r.Me.AllLists.ToList().ForEach(l => l.principles.RemoveAll(p => p.id == q.principleId));
                return new DeletePrincipleResponse();
            });
            On<EditPrincipleRequest>(EditPrincipleRequest.Url, (q, r) =>
            {
                var p = Need(FindPrinciple(r.Me, q.principleId));
                p.title = q.title;
                p.coreValue = q.coreValue;
                return new EditPrincipleResponse();
            });
            On<ReflectPrincipleRequest>(ReflectPrincipleRequest.Url, (q, r) =>
            {
                var me = r.Me;
                var p = Need(FindPrinciple(me, q.principleId));
                p.experience += M.principleSettings.reflectPrinciplePoints;
                if (q.autoReflect)
                    p.lastReflectedTime = Now;
                me.Actions.Add((q.autoReflect ? 1 : 2, Now));
                if (string.IsNullOrWhiteSpace(q.description))
                    return new ReflectPrincipleResponse();
                var reflection = new PrincipleReflectionMsg
                {
                    id = NewId(), userPrincipleId = p.id, createdTimestamp = Now, description = q.description, reflectionPublic = q.reflectionPublic,
                    sentiment = q.sentiment, reflectionType = PrincipleReflectionWrapper.ReflectionNote
                };
                p.reflections.Add(reflection);
                ShareReflection(me, p, reflection);
                return new ReflectPrincipleResponse { reflection = reflection, interestUpdateResponse = Bump(me, Master(p.coreValue), M.lifeChartSettings.addedNoteValue) };
            });
            On<UpdatePrincipleReflectionRequest>(UpdatePrincipleReflectionRequest.Url, (q, r) =>
            {
                var (reflection, p) = FindReflection(r.Me, q.reflectionId);
                reflection.description = q.description;
                reflection.reflectionPublic = q.reflectionPublic;
                ShareReflection(r.Me, p, reflection);
                return new UpdatePrincipleReflectionResponse { status = true };
            });
            On<DeleteReflectionRequest>(DeleteReflectionRequest.Url, (q, r) =>
            {
                var (reflection, p) = FindReflection(r.Me, q.reflectionId);
                p.reflections.Remove(reflection);
                posts.RemoveAll(x => x.Msg.postType == FeedPostWrapper.POST_PRINCIPLE_REFLECTION && x.Source == reflection.id);
                return new DeleteReflectionResponse { status = true };
            });
            On<GetRecommendedPrinciplesRequest>(GetRecommendedPrinciplesRequest.Url, (q, r) => new GetRecommendedPrinciplesResponse
            {
                principles = Collections.SelectMany(l => l.principles).Where(p => !r.Me.Principles.Any(x => string.Equals(x.title, p.title, NoCase))).Take(10).ToList()
            });
            On<GetRecommendedCoreValuesRequest>(GetRecommendedCoreValuesRequest.Url, (q, r) =>
            {
                var all = M.coreValueGraphData.GetAllCoreValues();
                return new GetRecommendedCoreValueResponse { result = all.Where(v => (q.principle ?? "").Contains(v, NoCase)).Concat(all).Distinct().Take(5).ToList() };
            });
            On<ChangeFocusPrincipleTypeRequest>(ChangeFocusPrincipleTypeRequest.Url, (q, r) =>
            {
                r.Me.Focus = new FocusPrincipleMsg { focusType = q.newFocusType, currentPrincipleId = r.Me.Principles.OrderBy(p => p.lastReflectedTime).FirstOrDefault()?.id ?? 0 };
                return new ChangeFocusPrincipleTypeResponse { newFocusPrincipleMsg = r.Me.Focus };
            });
            On<FetchFocusPrincipleTypeRequest>(FetchFocusPrincipleTypeRequest.Url, (q, r) => new FetchFocusPrincipleTypeResponse { focusPrincipleMsg = r.Me.Focus });
            On<AttachToPrincipleRequest>(AttachToPrincipleRequest.Url, (q, r) =>
            {
                var p = Need(FindPrinciple(r.Me, q.userPrincipleId));
                var quote = Need(FindQuote(q.quoteId));
                if (p.reflections.Any(x => x.attachedQuote?.id == quote.id))
                    return new AttachToPrincipleResponse();
                var attached = Attach(p, quote);
                p.reflections.Add(attached);
                return new AttachToPrincipleResponse { success = true, attachedQuote = attached };
            });
            On<GetAttachedQuotesRequest>(GetAttachedQuotesRequest.Url, (q, r) => new GetAttachedQuotesResponse
            {
                attachedQuotes = Need(FindPrinciple(r.Me, q.userPrincipleId)).reflections.Where(x => x.attachedQuote != null).Select(x => x.attachedQuote).ToList()
            });
            On<DeleteAttachedQuoteRequest>(DeleteAttachedQuoteRequest.Url, (q, r) => new DeleteAttachedQuoteResponse
            {
                success = Need(FindPrinciple(r.Me, q.userPrincipleId)).reflections.RemoveAll(x => x.attachedQuote?.id == q.quoteId) > 0
            });
            On<CreatePrincipleListRequest>(CreatePrincipleListRequest.Url, (q, r) =>
            {
                var list = new PrincipleListMsg { id = NewId(), type = PrincipleListWrapper.CustomPrincipleListType, title = q.name, image = "custom", createdTimestamp = Now, principles = new List<PrincipleMsg>() };
                r.Me.Lists.Insert(0, list);
                return new CreatePrinciplesListResponse { principleList = list };
            });
            On<DeletePrinciplesListRequest>(DeletePrinciplesListRequest.Url, (q, r) => new DeletePrincipleListResponse { success = r.Me.Lists.RemoveAll(l => l.id == q.principleListId) > 0 });
            On<GetPrinciplesListDataRequest>(GetPrinciplesListDataRequest.Url, (q, r) => new GetPrinciplesListDataResponse
            {
                principleList = Need((r.me == null ? null : FindList(r.me, q.principleListId)) ?? Collections.Find(l => l.id == q.principleListId))
            });
            On<GetPrinciplesCollectionRequest>(GetPrinciplesCollectionRequest.Url, (q, r) => new GetPrinciplesCollectionResponse
            {
                principleList = new PrincipleListMsg
                {
                    type = PrincipleListWrapper.HallOfFame, title = q.masterCoreValue,
                    principles = Collections.SelectMany(l => l.principles).Where(p => string.Equals(Master(p.coreValue), q.masterCoreValue, NoCase)).ToList()
                }
            });

            // ---- habits ----
            On<CreateHabitRequest>(CreateHabitRequest.Url, (q, r) =>
            {
                var me = r.Me;
                var created = q.newPrinciple == null ? null : NewPrinciple(me, FindList(me, q.principleListId) ?? me.Life, q.newPrinciple.title, q.newPrinciple.coreValue);
                var answer = new CreateHabitResponse { newPrinciple = created == null ? null : As<PrincipleMsg>(created) };
                answer.habit = NewHabit(me, created ?? Need(FindPrinciple(me, q.principleId)), Need(q.newHabit));
                return answer;
            });
            On<UpdateHabitRequest>(UpdateHabitRequest.Url, (q, r) =>
            {
                var from = Need(q.habitMsg);
                var (h, p) = FindHabit(r.Me, from.id);
                h.name = from.name;
                h.icon = from.icon;
                h.trigger = from.trigger;
                h.frequencyNumber = Math.Max(1, from.frequencyNumber);
                h.frequencyUnit = Math.Max(1, from.frequencyUnit);
                h.reminderDays = from.reminderDays;
                h.reminders = from.reminders ?? new List<ReminderTimeMsg>();
                h.reminderMessage = from.reminderMessage;
                if (from.principleId != p.id && FindPrinciple(r.Me, from.principleId) is PrincipleMsg to)
                {
                    p.habits.Remove(h);
                    to.habits.Add(h);
                    h.principleId = to.id;
                }
                Refresh(h);
                return new UpdateHabitResponse { updatedHabit = h };
            });
            On<DeleteHabitRequest>(DeleteHabitRequest.Url, (q, r) =>
            {
                var (h, p) = FindHabit(r.Me, q.habitId);
                return new DeleteHabitResponse { success = p.habits.Remove(h) };
            });
            On<UpdateHabitScoreRequest>(UpdateHabitScoreRequest.Url, (q, r) =>
            {
                var me = r.Me;
                var (h, p) = FindHabit(me, q.habitId);
                Refresh(h);
                var streak = h.currentStreak;
                var day = q.date?.ToDateTime() ?? Today;
                if (!h.habitChecks.Any(c => c.date.ToDateTime() == day))
                    h.totalCheckins++;
                h.habitChecks.Add(new HabitCheckMsg { date = DateMsg.FromDate(day) });
                if (h.lastUpdatedDate == null || day > h.lastUpdatedDate.ToDateTime())
                    h.lastUpdatedDate = DateMsg.FromDate(day);
                Refresh(h);
                h.habitChecks[h.habitChecks.Count - 1] = new HabitCheckMsg { date = DateMsg.FromDate(day), streakSnapshot = h.currentStreak };
                p.experience += M.principleSettings.reflectPrinciplePoints;
                var d = M.disciplineSettings;
                if (h.currentStreak > streak)
                    AddDiscipline(me, h.frequencyUnit == FrequencyUnitTypes.Week ? d.weeklyHabitDisciplineMultiplier : h.frequencyUnit == FrequencyUnitTypes.Month ? d.monthlyHabitDisciplineMultiplier : d.dailyHabitDisciplineMultiplier);
                return new UpdateScoreHabitResponse
                {
                    newScore = h.currentScore, currentStreak = h.currentStreak, currentLevel = h.level, totalCheckins = h.totalCheckins, updatedDiscipline = h.currentStreak > streak,
                    updateUserInterests = Bump(me, Master(p.coreValue), M.lifeChartSettings.habitCompletedValue)
                };
            });
            On<CreateHabitNoteRequest>(CreateHabitNoteRequest.Url, (q, r) =>
            {
                var (h, p) = FindHabit(r.Me, q.userHabitId);
                var note = new HabitNoteMsg { id = NewId(), createdTimestamp = Now, description = q.description, notePublic = q.notePublic };
                h.notes.Insert(0, note);
                r.Me.Actions.Add(((int)QuoteTest.Scripts.Messages.AppMechanics.ChallengeTaskType.AddNote, Now));
                ShareNote(r.Me, h, note);
                return new CreateHabitNoteResponse { newNote = note };
            });
            On<UpdateHabitNoteRequest>(UpdateHabitNoteRequest.Url, (q, r) =>
            {
                var (note, h) = FindNote(r.Me, q.habitNoteId);
                note.description = q.description;
                note.notePublic = q.notePublic;
                ShareNote(r.Me, h, note);
                return new UpdateHabitNoteResponse();
            });
            On<DeleteHabitNoteRequest>(DeleteHabitNoteRequest.Url, (q, r) =>
            {
                var (note, h) = FindNote(r.Me, q.habitNoteId);
                h.notes.Remove(note);
                posts.RemoveAll(x => x.Msg.postType == FeedPostWrapper.POST_HABIT_NOTE && x.Source == note.id);
                return new DeleteHabitNoteResponse();
            });

            // ---- moods, decisions, journey, progression, challenge ----
            On<CreateMoodEntryRequest>(CreateMoodEntryRequest.Url, (q, r) =>
            {
                var e = Need(q.moodEntryMsg);
                e.id = NewId();
                e.entryTimestamp = e.entryTimestamp == 0 ? Now : e.entryTimestamp;
                e.created ??= DateMsg.FromDate(Day(e.entryTimestamp));
                r.Me.Moods.Add(e);
                return new CreateMoodEntryResponse { moodEntryMsg = e };
            });
            On<UpdateMoodEntryRequest>(UpdateMoodEntryRequest.Url, (q, r) =>
            {
                var e = Need(r.Me.Moods.Find(m => m.id == q.moodEntryMsg?.id));
                e.moodRank = q.moodEntryMsg.moodRank;
                e.activityValues = q.moodEntryMsg.activityValues;
                e.feelingsValues = q.moodEntryMsg.feelingsValues;
                e.openEndComment = q.moodEntryMsg.openEndComment;
                return new UpdateMoodEntryResponse();
            });
            On<DeleteMoodEntryRequest>(DeleteMoodEntryRequest.Url, (q, r) => new DeleteMoodEntryResponse { success = r.Me.Moods.RemoveAll(m => m.id == q.moodEntryId) > 0 });
            On<CreateDecisionEntryRequest>(CreateDecisionEntryRequest.Url, (q, r) =>
            {
                var e = Need(q.newEntry);
                e.id = NewId();
                e.createdTimestamp = e.createdTimestamp == 0 ? Now : e.createdTimestamp;
                r.Me.Decisions.Add(e);
                return new CreateDecisionEntryResponse { status = true };
            });
            On<FetchDecisionMakingHistoryRequest>(FetchDecisionMakingHistoryRequest.Url, (q, r) => new FetchDecisionMakingHistoryResponse { entries = r.Me.Decisions });
            On<DeleteDecisionEntryRequest>(DeleteDecisionEntryRequest.Url, (q, r) => new DeleteDecisionEntryResponse { status = r.Me.Decisions.RemoveAll(e => e.id == q.decisionEntryId) > 0 });
            On<MarkJourneyMilestoneCompletedRequest>(MarkJourneyMilestoneCompletedRequest.Url, (q, r) =>
            {
                var m = Need(r.Me.Journey.Find(x => x.id == q.id));
                m.completed = true;
                m.lastUpdatedTimestamp = Now;
                return new MarkJourneyMilestoneCompletedResponse();
            });
            On<ClaimVariableRewardRequest>(ClaimVariableRewardRequest.Url, (q, r) =>
            {
                var me = r.Me;
                var claimed = me.ClaimedXp.GetValueOrDefault(Today);
                var xp = Math.Clamp(q.experience, 0, Math.Max(0, M.variableRewardSettings.maxExperiencePerDay - claimed));
                me.ClaimedXp[Today] = claimed + xp;
                me.User.experience += xp;
                return new ClaimVaraibleRewardResponse { status = xp == q.experience };
            });
            On<InterestUpdateRequest>(InterestUpdateRequest.Url, (q, r) =>
                Bump(r.Me, (q.quoteSeenIds ?? new List<long>()).Select(id => (QuoteMaster(id), M.lifeChartSettings.quoteSeenValue))
                    .Concat((q.principlesSeen ?? new List<long>()).Select(id => (Master(r.Me.Principles.Concat(Collections.SelectMany(l => l.principles)).FirstOrDefault(p => p.id == id)?.coreValue), M.lifeChartSettings.principleSeen))))
                ?? new InterestUpdateResponse { userInterest = Interests(r.Me), diff = new UserInterestMsg { interests = new List<OneInterestData>() } });
            On<FetchUserChallengeStateRequest>(FetchUserChallengeStateRequest.Url, (q, r) => new FetchUserChallengeStateResponse { userChallengeMsg = Challenge(r.Me) });
            On<ClaimUserChallengeStateRequest>(ClaimUserChallengeStateRequest.Url, (q, r) =>
            {
                var me = r.Me;
                var c = Challenge(me);
                if (c.completedSubTasks == c.totalSubTasks)
                {
                    var cs = M.challengeSettings;
                    me.User.experience += c.xpReward;
                    c.numberOfCompletedChallenges++;
                    c.numberOfFinishedChallenges++;
                    c.discipline = Math.Clamp(c.discipline + cs.disciplineDiffOnComplete, cs.minDiscipline, cs.maxDiscipline);
                    c.endTimestamp = Now;
                }
                return new ClaimUserChallengeStateResponse { newChallenge = Challenge(me) };
            });

            // ---- feed ----
            On<GetFeedPostsRequest>(GetFeedPostsRequest.Url, (q, r) =>
            {
                var me = r.Me;
                var all = posts.Where(p => q.acceptHabitNotes || p.Msg.postType != FeedPostWrapper.POST_HABIT_NOTE).Reverse();
                all = q.type == 2 ? all.OrderByDescending(p => Score(p.Votes)) : q.type == 3 ? all.Where(p => p.Msg.userMsg.id == me.User.id) : q.type == 4 ? all.Where(p => p.SavedBy.Contains(me.User.id)) : all;
                return new GetFeedPostsResponse { feedPageSize = 10, postMsgs = all.Skip(q.offset).Take(10).Select(p => View(p, me)).ToList() };
            });
            On<VoteOnPostRequest>(VoteOnPostRequest.Url, (q, r) =>
            {
                Vote(Need(posts.Find(p => p.Msg.id == q.postId)).Votes, r.Me.User.id, q.voteFlag);
                return new VoteOnPostResponse();
            });
            On<CreateQuotePostRequest>(CreateQuotePostRequest.Url, (q, r) =>
            {
                var quote = Need(FindQuote(q.quoteId));
                return new CreateQuotePostResponse { feedPostMsg = View(AddPost(r.Me, FeedPostWrapper.POST_QUOTE, quote.id, q.reflectionText, m => m.quote = quote), r.Me) };
            });
            On<CreatePrincipleListFeedPostRequest>(CreatePrincipleListFeedPostRequest.Url, (q, r) =>
            {
                var list = Need(FindList(r.Me, q.userPrincipleListId));
                return new CreatePrincipleListFeedPostResponse
                {
                    feedPostMsg = View(AddPost(r.Me, FeedPostWrapper.POST_PRINCIPLE_LIST, list.id, null, m => { m.principleList = list; m.postTitle = list.title; }), r.Me)
                };
            });
            On<DeletePostRequest>(DeletePostRequest.Url, (q, r) =>
            {
                var post = Need(posts.Find(p => p.Msg.id == q.feedPostId && p.Msg.userMsg.id == r.Me.User.id));
                posts.Remove(post);
                var reflection = r.Me.Principles.SelectMany(p => p.reflections).FirstOrDefault(x => post.Msg.postType == FeedPostWrapper.POST_PRINCIPLE_REFLECTION && x.id == post.Source);
                if (reflection != null)
                    reflection.reflectionPublic = false;
                return new DeletePostResponse { status = true };
            });
            On<SavePostRequest>(SavePostRequest.Url, (q, r) =>
            {
                var post = Need(posts.Find(p => p.Msg.id == q.postId));
                return new SavePostResponse { status = q.save ? post.SavedBy.Add(r.Me.User.id) : post.SavedBy.Remove(r.Me.User.id) };
            });
            On<GetPostSavedInfoRequest>(GetPostSavedInfoRequest.Url, (q, r) => new GetPostSavedInfoResponse { saved = posts.Find(p => p.Msg.id == q.postId)?.SavedBy.Contains(r.Me.User.id) ?? false });
            On<GetPostCommentsRequest>(GetPostCommentsRequest.Url, (q, r) =>
            {
                var post = Need(posts.Find(p => p.Msg.id == q.postId));
                return new GetPostCommentsResponse
                {
                    comments = comments.Where(c => c.Msg.postId == q.postId && c.Msg.parentCommentId == 0).Select(c => View(c, r.me)).ToList(),
                    feedPostMsg = q.packPost ? View(post, r.me) : null
                };
            });
            On<CreateFeedCommentRequest>(CreateFeedCommentRequest.Url, (q, r) =>
            {
                var me = r.Me;
                var post = Need(posts.Find(p => p.Msg.id == q.feedPostId));
                var parent = comments.Find(c => c.Msg.id == q.replyCommentId);
                var comment = new Comment
                {
                    Msg = new FeedPostCommentMsg
                    {
                        id = NewId(), postId = post.Msg.id, comment = q.text, owner = me.User, parentCommentId = parent?.Msg.id ?? 0,
                        depth = Math.Min(q.depth, M.feedSettings.maxDepth > 0 ? M.feedSettings.maxDepth : q.depth), submittedTimestamp = Now
                    }
                };
                comments.Add(comment);
                me.Actions.Add(((int)QuoteTest.Scripts.Messages.AppMechanics.ChallengeTaskType.Comment, Now));
                var to = UserById((parent?.Msg.owner ?? post.Msg.userMsg).id);
                if (to != null && to != me)
                    to.Inbox.Add(new InboxMsg { id = NewId(), userId = to.User.id, messageType = InboxMessageTypeFeedComment, createdTimestamp = Now, sender = me.User, commentMsg = comment.Msg });
                return new CreateFeedCommentResponse { commentMsg = View(comment, me) };
            });
            On<DeleteFeedCommentRequest>(DeleteFeedCommentRequest.Url, (q, r) =>
            {
                var c = Need(comments.Find(x => x.Msg.id == q.commentId && x.Msg.owner.id == r.Me.User.id));
                c.Msg.deleted = true;
                return new DeleteFeedCommentResponse { status = true };
            });
            On<EditCommentRequest>(EditCommentRequest.Url, (q, r) =>
            {
                var c = Need(comments.Find(x => x.Msg.id == q.commentId && x.Msg.owner.id == r.Me.User.id));
                c.Msg.comment = q.comment;
                c.Msg.edited = true;
                return new EditCommentResponse { status = true };
            });
            On<VoteOnCommentRequest>(VoteOnCommentRequest.Url, (q, r) =>
            {
                Vote(Need(comments.Find(c => c.Msg.id == q.commentId)).Votes, r.Me.User.id, q.voteFlag);
                return new VoteOnCommentResponse();
            });

            // ---- leaderboards, inbox, stats, discipline ----
            On<GetExperienceLeaderboardRequest>(GetExperienceLeaderboardRequest.Url, (q, r) => new GetExperienceLeaderboardResponse
            {
                users = users.OrderByDescending(u => u.User.experience).Take(50).Select(Account).ToList()
            });
            On<GetCommunityLeaderboardRequest>(GetCommunityLeaderboardRequest.Url, (q, r) => new GetCommunityLeaderboardResponse
            {
                users = users.Select(Account).OrderByDescending(a => a.communityScore).Take(50).ToList()
            });
            On<GetInboxMessagesRequest>(GetInboxMessagesRequest.Url, (q, r) => new GetInboxMessagesResponse { messages = Enumerable.Reverse(r.Me.Inbox).ToList() });
            On<GetStatHistoryRequest>(GetStatHistoryRequest.Url, (q, r) =>
            {
                var from = q.startDate?.ToDateTime() ?? DateTime.MinValue;
                var to = q.endDate?.ToDateTime() ?? Today;
                var done = r.Me.Principles.SelectMany(p => p.habits.SelectMany(h => h.habitChecks.Select(c => (p, day: c.date.ToDateTime(), kind: 0))
                        .Concat(h.notes.Select(n => (p, day: Day(n.createdTimestamp), kind: 1))))
                    .Concat(p.reflections.Where(x => x.reflectionType == PrincipleReflectionWrapper.ReflectionNote).Select(x => (p, day: Day(x.createdTimestamp), kind: 2))));
                return new GetStatHistoryResponse
                {
                    history = done.Where(x => x.day >= from && x.day <= to && Master(x.p.coreValue) != null).GroupBy(x => (master: Master(x.p.coreValue), x.day))
                        .Select(g => new CoreValueStatMsg
                        {
                            coreValue = g.Key.master, dateSnapshot = DateMsg.FromDate(g.Key.day),
                            habitCompleted = g.Count(x => x.kind == 0), notesAdded = g.Count(x => x.kind == 1), reflect = g.Count(x => x.kind == 2)
                        }).ToList()
                };
            });
            On<FetchDisciplineHistoryRequest>(FetchDisciplineHistoryRequest.Url, (q, r) =>
            {
                var goal = Session(r.Me).userDiscipline.currentGoal;
                return new FetchDisciplineHistoryResponse
                {
                    history = DisciplineHistory(r.Me, q.startDate?.ToDateTime() ?? DateTime.MinValue, q.endDate?.ToDateTime() ?? Today), goalMsgs = new List<DisciplineGoalMsg> { goal }
                };
            });
        }

        object Record(object request, object answer)
        {
            events.Add(request);
            return answer;
        }

        static void Count(Playlist p, int changed)
        {
            if (p == null)
                return;
            p.numOfQuotes = p.quotes.Count;
            p.lastTimeUpdated = Now;
        }

        (List<Quote> quotes, Playlist custom) QuotesOf(Acct me, long playlistId)
        {
            if (playlistId == me.LikedId)
                return (me.Liked, null);
            if (playlistId == me.OwnId)
                return (me.Own, null);
            var p = Need(me.Playlists.Find(x => x.id == playlistId));
            return (p.quotes, p);
        }

        Playlist Author(string name) =>
            Catalog.FirstOrDefault(p => p.type == PlaylistType.Author && string.Equals(p.author ?? p.name, name, NoCase)) ??
            new Playlist { type = PlaylistType.Author, name = name, author = name, quotes = TagQuotes(new DailyMixInterestData { type = 2, name = name }).ToList() };

        SearchPageContent SearchPage() => new SearchPageContent
        {
            books = Catalog.Where(p => p.type == PlaylistType.BookPlaylist).ToList(), authors = Catalog.Where(p => p.type == PlaylistType.Author).ToList(), topics = Topics
        };

        PrincipleReflectionMsg Attach(PrincipleMsg p, Quote quote) => new PrincipleReflectionMsg
        {
            id = NewId(), userPrincipleId = p.id, createdTimestamp = Now, attachedQuote = quote, reflectionType = PrincipleReflectionWrapper.AttachedQuote
        };

        (PrincipleReflectionMsg reflection, PrincipleMsg principle) FindReflection(Acct me, long id)
        {
            var p = Need(me.Principles.FirstOrDefault(x => x.reflections.Any(f => f.id == id)));
            return (p.reflections.Find(f => f.id == id), p);
        }

        (HabitNoteMsg note, HabitMsg habit) FindNote(Acct me, long id)
        {
            var h = Need(me.Habits.FirstOrDefault(x => x.notes.Any(n => n.id == id)));
            return (h.notes.Find(n => n.id == id), h);
        }

        void ShareReflection(Acct me, PrincipleMsg p, PrincipleReflectionMsg reflection)
        {
            if (reflection.reflectionPublic)
                me.Actions.Add(((int)QuoteTest.Scripts.Messages.AppMechanics.ChallengeTaskType.ShareNote, Now));
            SyncPost(me, FeedPostWrapper.POST_PRINCIPLE_REFLECTION, reflection.id, reflection.reflectionPublic, reflection.description, m =>
            {
                m.principle = As<PrincipleMsg>(p);
                m.principle.habits = null;
                m.principle.reflections = null;
                m.userPrincipleReflectionId = reflection.id;
            });
        }

        void ShareNote(Acct me, HabitMsg h, HabitNoteMsg note)
        {
            if (note.notePublic)
                me.Actions.Add(((int)QuoteTest.Scripts.Messages.AppMechanics.ChallengeTaskType.ShareNote, Now));
            SyncPost(me, FeedPostWrapper.POST_HABIT_NOTE, note.id, note.notePublic, note.description, m =>
            {
                m.HabitMsg = As<HabitMsg>(h);
                m.HabitMsg.habitChecks = null;
                m.HabitMsg.notes = null;
            });
        }
    }
}
