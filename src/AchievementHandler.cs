/*
 * Builds a fixed table of 102 achievements, records each completion once in ObscuredPrefs under
 * "achievement_" plus the entry's ID, and shows the table eight entries per page in two
 * TextMeshPro columns. Game code reports progress through checkAchievement. It finds the entry by
 * ID and compares the value with the entry's requirement. On success it notifies, stores the flag,
 * forwards the entry to NoodleGPGSHandler and gamecenter, and refreshes the completed count. The
 * completion test, renderPage and getNumComplete all read prefs rather than in-memory flags, so
 * completions from earlier sessions still show. Awake empties the array and Start refills it, so
 * no lookup or page can work before Start has run.
 */
using UnityEngine;
using TMPro;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class AchievementHandler : MonoBehaviour {

	/// <summary>
	/// Left column: one line per entry on the current page, holding its number and name; renderPage
	/// rebuilds it from empty on each call.
	/// </summary>
	public TextMeshPro achievementText;
	/// <summary>
	/// Right column with one description per entry; it stays line-aligned with achievementText
	/// because each entry appends exactly one line to both.
	/// </summary>
	public TextMeshPro descriptionText;
	/// <summary>
	/// Shows the completed total and is written only by updateNumComplete.
	/// </summary>
	public TextMeshPro numCompleteText;
	/// <summary>
	/// renderPage hides this on the last page and btn_prev on the first page.
	/// </summary>
	public TWButton btn_next;
	public TWButton btn_prev;
	public NotificationManager notifications;
	/// <summary>
	/// Filled only by Start; Awake sets it to null, so any array assigned in the Inspector is
	/// dropped.
	/// </summary>
	public AchievementInfo[] achievements;
	/// <summary>
	/// Its reportAchievements is called after every new completion.
	/// </summary>
	public GamecenterHandler gamecenter;
	
	/// <summary>
	/// Zero-based page index; nextPage and prevPage keep it between 0 and 12 for 102 entries.
	/// </summary>
	int curPage = 0;
	/// <summary>
	/// Entries per page; 102 entries give 13 pages, and the last page holds exactly the six
	/// table-win entries 96 to 101, shown numbered 97 to 102.
	/// </summary>
	int pageSize = 8;

	void Awake () {
		// Calling checkAchievement, renderPage or getNumComplete between Awake and Start would
		// fail on this null array.
		achievements = null;
	}

	// Use this for initialization
	void Start () {
		// Every one of the 102 slots must be filled, because the lookup, paging and counting loops
		// dereference each element and a null slot would throw.
		achievements = new AchievementInfo[102];

		// Entries 0 to 95 form six blocks of sixteen, one per mode, with key prefixes 1S, 2S, 3S,
		// 4S, 5S and 1exS. Each block has the same order: four win counts, four time limits, one
		// undo limit, three no-undo entries, then four move limits. The number argument repeats
		// the description's threshold, in seconds for time entries (240 for four minutes). The
		// flag is true where the text asks for at least that many and false where it says "or
		// less".
		achievements[0] = new AchievementInfo("First of many", "Win one game of single suit", "1S_1GAME", "YOUR_ACHIEVEMENT_ID_0", 1f, true);
		achievements[1] = new AchievementInfo("Ten down", "Win ten games of single suit", "1S_10GAME", "YOUR_ACHIEVEMENT_ID_1", 10f, true);
		achievements[2] = new AchievementInfo("Centuria", "Win a hundred games of single suit", "1S_100GAME", "YOUR_ACHIEVEMENT_ID_2", 100f, true);
		achievements[3] = new AchievementInfo("Astonishing", "Win a thousand games of single suit", "1S_1000GAME", "YOUR_ACHIEVEMENT_ID_3", 1000f, true);
		achievements[4] = new AchievementInfo("Horse fingers", "Win single suit in four minutes or less", "1S_HORSEFINGERS", "YOUR_ACHIEVEMENT_ID_4", 240f, false);
		achievements[5] = new AchievementInfo("Car fingers", "Win single suit in two minutes or less", "1S_CARFINGERS", "YOUR_ACHIEVEMENT_ID_5", 120f, false);
		achievements[6] = new AchievementInfo("Airplane fingers", "Win single suit in one minute or less", "1S_AIRPLANEFINGERS", "YOUR_ACHIEVEMENT_ID_6", 60f, false);
		achievements[7] = new AchievementInfo("Rocketship fingers", "Win single suit in 50 seconds or less", "1S_ROCKETSHIPFINGERS", "YOUR_ACHIEVEMENT_ID_7", 50f, false);
		achievements[8] = new AchievementInfo("Pencil decisions", "Win single suit with less than 10 undos", "1S_PENCIL", "YOUR_ACHIEVEMENT_ID_8", 10f, false);
		achievements[9] = new AchievementInfo("Pen decisions", "Win single suit without using undos", "1S_PEN", "YOUR_ACHIEVEMENT_ID_9", 1f, true);
		achievements[10] = new AchievementInfo("Paint decisions", "Win single suit without undos 10 times", "1S_PAINT", "YOUR_ACHIEVEMENT_ID_10", 10f, true);
		achievements[11] = new AchievementInfo("Perfect decisions", "Win single suit without undos 100 times", "1S_PERFECT", "YOUR_ACHIEVEMENT_ID_11", 100f, true);
		achievements[12] = new AchievementInfo("Normal brain", "Win single suit in 120 moves or less", "1S_NORMAL", "YOUR_ACHIEVEMENT_ID_12", 120f, false);
		achievements[13] = new AchievementInfo("Big brain", "Win single suit in 100 moves or less", "1S_BIG", "YOUR_ACHIEVEMENT_ID_13", 100f, false);
		achievements[14] = new AchievementInfo("Planet brain", "Win single suit in 80 moves or less", "1S_PLANET", "YOUR_ACHIEVEMENT_ID_14", 80f, false);
		achievements[15] = new AchievementInfo("Galaxy brain", "Win single suit in 70 moves or less", "1S_GALAXY", "YOUR_ACHIEVEMENT_ID_15", 70f, false);
		
		// Same key suffixes as the single suit block with only the prefix changed, which keeps
		// every ID unique for the lookup.
		achievements[16] = new AchievementInfo("First things first", "Win one game of two suit", "2S_1GAME", "YOUR_ACHIEVEMENT_ID_16", 1f, true);
		achievements[17] = new AchievementInfo("Tenth things tenth", "Win ten games of two suit", "2S_10GAME", "YOUR_ACHIEVEMENT_ID_17", 10f, true);
		achievements[18] = new AchievementInfo("Whoa, one hundred things", "Win a hundred games of two suit", "2S_100GAME", "YOUR_ACHIEVEMENT_ID_18", 100f, true);
		achievements[19] = new AchievementInfo("Wow, one thousand things", "Win a thousand games of two suit", "2S_1000GAME", "YOUR_ACHIEVEMENT_ID_19", 1000f, true);
		achievements[20] = new AchievementInfo("Speed of thumbs", "Win two suit in six minutes or less", "2S_HORSEFINGERS", "YOUR_ACHIEVEMENT_ID_20", 360f, false);
		achievements[21] = new AchievementInfo("Speed of sound", "Win two suit in four minutes or less", "2S_CARFINGERS", "YOUR_ACHIEVEMENT_ID_21", 240f, false);
		achievements[22] = new AchievementInfo("Speed of thought", "Win two suit in two minutes or less", "2S_AIRPLANEFINGERS", "YOUR_ACHIEVEMENT_ID_22", 120f, false);
		achievements[23] = new AchievementInfo("Speed of light", "Win two suit in one minute or less", "2S_ROCKETSHIPFINGERS", "YOUR_ACHIEVEMENT_ID_23", 60f, false);
		achievements[24] = new AchievementInfo("Reactive", "Win two suit with less than 10 undos", "2S_PENCIL", "YOUR_ACHIEVEMENT_ID_24", 10f, false);
		achievements[25] = new AchievementInfo("Limited memory", "Win two suit without using undos", "2S_PEN", "YOUR_ACHIEVEMENT_ID_25", 1f, true);
		achievements[26] = new AchievementInfo("Theory of mind", "Win two suit without undos 10 times", "2S_PAINT", "YOUR_ACHIEVEMENT_ID_26", 10f, true);
		achievements[27] = new AchievementInfo("Self-aware", "Win two suit without undos 100 times", "2S_PERFECT", "YOUR_ACHIEVEMENT_ID_27", 100f, true);
		achievements[28] = new AchievementInfo("Remembering your shoes", "Win two suit in 110 moves or less", "2S_NORMAL", "YOUR_ACHIEVEMENT_ID_28", 110f, false);
		achievements[29] = new AchievementInfo("Remembering your wallet", "Win two suit in 100 moves or less", "2S_BIG", "YOUR_ACHIEVEMENT_ID_29", 100f, false);
		achievements[30] = new AchievementInfo("Remembering your keys", "Win two suit in 90 moves or less", "2S_PLANET", "YOUR_ACHIEVEMENT_ID_30", 90f, false);
		achievements[31] = new AchievementInfo("Remembering your lunch", "Win two suit in 80 moves or less", "2S_GALAXY", "YOUR_ACHIEVEMENT_ID_31", 80f, false);

		achievements[32] = new AchievementInfo("First kiss", "Win one game of three suit", "3S_1GAME", "YOUR_ACHIEVEMENT_ID_32", 1f, true);
		achievements[33] = new AchievementInfo("Tenth love", "Win ten games of three suit", "3S_10GAME", "YOUR_ACHIEVEMENT_ID_33", 10f, true);
		achievements[34] = new AchievementInfo("One hundred years", "Win a hundred games of three suit", "3S_100GAME", "YOUR_ACHIEVEMENT_ID_34", 100f, true);
		achievements[35] = new AchievementInfo("A thousand lives", "Win a thousand games of three suit", "3S_1000GAME", "YOUR_ACHIEVEMENT_ID_35", 1000f, true);
		achievements[36] = new AchievementInfo("Speed the noun", "Win three suit in nine minutes or less", "3S_HORSEFINGERS", "YOUR_ACHIEVEMENT_ID_36", 540f, false);
		achievements[37] = new AchievementInfo("Speed the dating", "Win three suit in six minutess or less", "3S_CARFINGERS", "YOUR_ACHIEVEMENT_ID_37", 360f, false);
		achievements[38] = new AchievementInfo("Speed the racer", "Win three suit in three minutes or less", "3S_AIRPLANEFINGERS", "YOUR_ACHIEVEMENT_ID_38", 180f, false);
		achievements[39] = new AchievementInfo("Speed the movie", "Win three suit in 90 seconds or less", "3S_ROCKETSHIPFINGERS", "YOUR_ACHIEVEMENT_ID_39", 90f, false);
		achievements[40] = new AchievementInfo("Sorta", "Win three suit with less than 10 undos", "3S_PENCIL", "YOUR_ACHIEVEMENT_ID_40", 10f, false);
		achievements[41] = new AchievementInfo("Basically", "Win three suit without using undos", "3S_PEN", "YOUR_ACHIEVEMENT_ID_41", 1f, true);
		achievements[42] = new AchievementInfo("Mostly", "Win three suit without undos 10 times", "3S_PAINT", "YOUR_ACHIEVEMENT_ID_42", 10f, true);
		achievements[43] = new AchievementInfo("Exactly", "Win three suit without undos 100 times", "3S_PERFECT", "YOUR_ACHIEVEMENT_ID_43", 100f, true);
		achievements[44] = new AchievementInfo("Quick and dirty", "Win three suit in 130 moves or less", "3S_NORMAL", "YOUR_ACHIEVEMENT_ID_44", 130f, false);
		achievements[45] = new AchievementInfo("Quick thinking", "Win three suit in 120 moves or less", "3S_BIG", "YOUR_ACHIEVEMENT_ID_45", 120f, false);
		achievements[46] = new AchievementInfo("Quick on the draw", "Win three suit in 110 moves or less", "3S_PLANET", "YOUR_ACHIEVEMENT_ID_46", 110f, false);
		achievements[47] = new AchievementInfo("A quick buck", "Win three suit in 90 moves or less", "3S_GALAXY", "YOUR_ACHIEVEMENT_ID_47", 90f, false);

		achievements[48] = new AchievementInfo("First of all", "Win one game of four suit", "4S_1GAME", "YOUR_ACHIEVEMENT_ID_48", 1f, true);
		achievements[49] = new AchievementInfo("Tenth of all", "Win ten games of four suit", "4S_10GAME", "YOUR_ACHIEVEMENT_ID_49", 10f, true);
		achievements[50] = new AchievementInfo("A hundred citations", "Win a hundred games of four suit", "4S_100GAME", "YOUR_ACHIEVEMENT_ID_50", 100f, true);
		achievements[51] = new AchievementInfo("A thousand is a lot", "Win a thousand games of four suit", "4S_1000GAME", "YOUR_ACHIEVEMENT_ID_51", 1000f, true);
		achievements[52] = new AchievementInfo("The Fast and the Furious", "Win four suit in twelve minutes or less", "4S_HORSEFINGERS", "YOUR_ACHIEVEMENT_ID_52", 720f, false);
		achievements[53] = new AchievementInfo("Tokyo Drift", "Win four suit in eight minutes or less", "4S_CARFINGERS", "YOUR_ACHIEVEMENT_ID_53", 480f, false);
		achievements[54] = new AchievementInfo("Fast & Furious", "Win four suit in four minutes or less", "4S_AIRPLANEFINGERS", "YOUR_ACHIEVEMENT_ID_54", 240f, false);
		achievements[55] = new AchievementInfo("Fast Five", "Win four suit in two minutes or less", "4S_ROCKETSHIPFINGERS", "YOUR_ACHIEVEMENT_ID_55", 120f, false);
		achievements[56] = new AchievementInfo("Make it a thing", "Win four suit with less than 10 undos", "4S_PENCIL", "YOUR_ACHIEVEMENT_ID_56", 10f, false);
		achievements[57] = new AchievementInfo("Make it a habit", "Win four suit without using undos", "4S_PEN", "YOUR_ACHIEVEMENT_ID_57", 1f, true);
		achievements[58] = new AchievementInfo("Make it a lifestyle", "Win four suit without undos 10 times", "4S_PAINT", "YOUR_ACHIEVEMENT_ID_58", 10f, true);
		achievements[59] = new AchievementInfo("Make no mistake", "Win four suit without undos 100 times", "4S_PERFECT", "YOUR_ACHIEVEMENT_ID_59", 100f, true);
		achievements[60] = new AchievementInfo("Street smarts", "Win four suit in 140 moves or less", "4S_NORMAL", "YOUR_ACHIEVEMENT_ID_60", 140f, false);
		achievements[61] = new AchievementInfo("Smart money", "Win four suit in 130 moves or less", "4S_BIG", "YOUR_ACHIEVEMENT_ID_61", 130f, false);
		achievements[62] = new AchievementInfo("Smarty pants", "Win four suit in 120 moves or less", "4S_PLANET", "YOUR_ACHIEVEMENT_ID_62", 120f, false);
		achievements[63] = new AchievementInfo("That smarts", "Win four suit in 100 moves or less", "4S_GALAXY", "YOUR_ACHIEVEMENT_ID_63", 100f, false);
		
		achievements[64] = new AchievementInfo("First up", "Win one game of five suit", "5S_1GAME", "YOUR_ACHIEVEMENT_ID_64", 1f, true);
		achievements[65] = new AchievementInfo("Tenth in line", "Win ten games of five suit", "5S_10GAME", "YOUR_ACHIEVEMENT_ID_65", 10f, true);
		achievements[66] = new AchievementInfo("A hundred away", "Win a hundred games of five suit", "5S_100GAME", "YOUR_ACHIEVEMENT_ID_66", 100f, true);
		achievements[67] = new AchievementInfo("Thats a long line", "Win a thousand games of five suit", "5S_1000GAME", "YOUR_ACHIEVEMENT_ID_67", 1000f, true);
		achievements[68] = new AchievementInfo("Fast talker", "Win five suit in fifteen minutes or less", "5S_HORSEFINGERS", "YOUR_ACHIEVEMENT_ID_68", 900f, false);
		achievements[69] = new AchievementInfo("Fast friends", "Win five suit in ten minutes or less", "5S_CARFINGERS", "YOUR_ACHIEVEMENT_ID_69", 600f, false);
		achievements[70] = new AchievementInfo("Stand fast", "Win five suit in five minutes or less", "5S_AIRPLANEFINGERS", "YOUR_ACHIEVEMENT_ID_70", 300f, false);
		achievements[71] = new AchievementInfo("Pull a fast one", "Win five suit in three minutes or less", "5S_ROCKETSHIPFINGERS", "YOUR_ACHIEVEMENT_ID_71", 180f, false);
		achievements[72] = new AchievementInfo("Good planner", "Win five suit with less than 10 undos", "5S_PENCIL", "YOUR_ACHIEVEMENT_ID_72", 10f, false);
		achievements[73] = new AchievementInfo("Great planner", "Win five suit without using undos", "5S_PEN", "YOUR_ACHIEVEMENT_ID_73", 1f, true);
		achievements[74] = new AchievementInfo("Master planner", "Win five suit without undos 10 times", "5S_PAINT", "YOUR_ACHIEVEMENT_ID_74", 10f, true);
		achievements[75] = new AchievementInfo("Wedding planner", "Win five suit without undos 100 times", "5S_PERFECT", "YOUR_ACHIEVEMENT_ID_75", 100f, true);
		achievements[76] = new AchievementInfo("Penny-wise", "Win five suit in 200 moves or less", "5S_NORMAL", "YOUR_ACHIEVEMENT_ID_76", 200f, false);
		achievements[77] = new AchievementInfo("Wise guy", "Win five suit in 180 moves or less", "5S_BIG", "YOUR_ACHIEVEMENT_ID_77", 180f, false);
		achievements[78] = new AchievementInfo("Wise-up", "Win five suit in 140 moves or less", "5S_PLANET", "YOUR_ACHIEVEMENT_ID_78", 140f, false);
		achievements[79] = new AchievementInfo("Wise potato chips", "Win five suit in 120 moves or less", "5S_GALAXY", "YOUR_ACHIEVEMENT_ID_79", 120f, false);

		// The 1exS time thresholds step down 240, 180, 120, 90 instead of halving as in the other
		// blocks.
		achievements[80] = new AchievementInfo("First-rate", "Win one game of ex single suit", "1exS_1GAME", "YOUR_ACHIEVEMENT_ID_80", 1f, true);
		achievements[81] = new AchievementInfo("Tenth-rate?", "Win ten games of ex single suit", "1exS_10GAME", "YOUR_ACHIEVEMENT_ID_81", 10f, true);
		achievements[82] = new AchievementInfo("100%", "Win a hundred games of ex single suit", "1exS_100GAME", "YOUR_ACHIEVEMENT_ID_82", 100f, true);
		achievements[83] = new AchievementInfo("1000%", "Win a thousand games of ex single suit", "1exS_1000GAME", "YOUR_ACHIEVEMENT_ID_83", 1000f, true);
		achievements[84] = new AchievementInfo("14400 fingers", "Win ex single suit in four minutes or less", "1exS_HORSEFINGERS", "YOUR_ACHIEVEMENT_ID_84", 240f, false);
		achievements[85] = new AchievementInfo("28800 fingers", "Win ex single suit in three minutes or less", "1exS_CARFINGERS", "YOUR_ACHIEVEMENT_ID_85", 180f, false);
		achievements[86] = new AchievementInfo("56K fingers", "Win ex single suit in two minutes or less", "1exS_AIRPLANEFINGERS", "YOUR_ACHIEVEMENT_ID_86", 120f, false);
		achievements[87] = new AchievementInfo("T1 fingers", "Win ex single suit in 90 seconds or less", "1exS_ROCKETSHIPFINGERS", "YOUR_ACHIEVEMENT_ID_87", 90f, false);
		achievements[88] = new AchievementInfo("One step ahead", "Win ex single suit with less than 10 undos", "1exS_PENCIL", "YOUR_ACHIEVEMENT_ID_88", 10f, false);
		achievements[89] = new AchievementInfo("Two steps ahead", "Win ex single suit without using undos", "1exS_PEN", "YOUR_ACHIEVEMENT_ID_89", 1f, true);
		achievements[90] = new AchievementInfo("Three steps ahead", "Win ex single suit without undos 10 times", "1exS_PAINT", "YOUR_ACHIEVEMENT_ID_90", 10f, true);
		achievements[91] = new AchievementInfo("Four steps ahead", "Win ex single suit without undos 100 times", "1exS_PERFECT", "YOUR_ACHIEVEMENT_ID_91", 100f, true);
		achievements[92] = new AchievementInfo("Intelligent design", "Win ex single suit in 130 moves or less", "1exS_NORMAL", "YOUR_ACHIEVEMENT_ID_92", 130f, false);
		achievements[93] = new AchievementInfo("Military intelligence", "Win ex single suit in 120 moves or less", "1exS_BIG", "YOUR_ACHIEVEMENT_ID_93", 120f, false);
		achievements[94] = new AchievementInfo("Intelligence agency", "Win ex single suit in 110 moves or less", "1exS_PLANET", "YOUR_ACHIEVEMENT_ID_94", 110f, false);
		achievements[95] = new AchievementInfo("Intelligentsia", "Win ex single suit in 90 moves or less", "1exS_GALAXY", "YOUR_ACHIEVEMENT_ID_95", 90f, false);

		// Six table-win entries, one per mode, each with a number of 1 and the flag true.
		achievements[96] = new AchievementInfo("Table Win - Single Suit", "Sort the cards, without using any foundations", "1S_Table", "YOUR_ACHIEVEMENT_ID_96", 1f, true);
		achievements[97] = new AchievementInfo("Table Win - Two Suit", "Sort the cards, without using any foundations", "2S_Table", "YOUR_ACHIEVEMENT_ID_97", 1f, true);
		achievements[98] = new AchievementInfo("Table Win - Three Suit", "Sort the cards, without using any foundations", "3S_Table", "YOUR_ACHIEVEMENT_ID_98", 1f, true);
		achievements[99] = new AchievementInfo("Table Win - Four Suit", "Sort the cards, without using any foundations", "4S_Table", "YOUR_ACHIEVEMENT_ID_99", 1f, true);

		achievements[100] = new AchievementInfo("Table Win - Five Suit", "Sort the cards, without using any foundations", "5S_Table", "YOUR_ACHIEVEMENT_ID_100", 1f, true);
		achievements[101] = new AchievementInfo("Table Win - Ex Single Suit", "Sort the cards, without using any foundations", "1exS_Table", "YOUR_ACHIEVEMENT_ID_101", 1f, true);
		
		// Draws the first page now that the table exists; renderPage reads achievements, so it
		// cannot run earlier.
		renderPage();
		
	}
	
	/// <summary>
	/// Integer overload that widens to float, so move and undo counts go through the same
	/// comparison as times.
	/// </summary>
	public void checkAchievement(string whichAchievement, int value) {
		checkAchievement(whichAchievement, (float)value);
	}
	
	/// <summary>
	/// The stored pref is checked first, so an achievement already completed is never announced,
	/// stored or sent again, even in a later session.
	/// </summary>
	public void checkAchievement(string whichAchievement, float value) {
		bool achieved = Convert.ToBoolean(ObscuredPrefs.GetInt("achievement_"+whichAchievement, 0));
		
		if (!achieved) {
			
			// Linear search by ID, with -1 meaning not found; if two entries shared an ID, the
			// first match would win.
			int index = -1;
			for (int i=0; i<achievements.Length; i++) {
				if (achievements[i].ID == whichAchievement) {
					index = i;
					break;
				}
			}
			
			if (index != -1) {
				// Rejects a value on the wrong side of requirement, and equality passes. With
				// requirement 240 and higherThanRequirement false, 250 returns here and 240
				// completes. With requirement 10 and the flag true, 9 returns and 10 completes.
				if ((achievements[index].higherThanRequirement && value < achievements[index].requirement) || (!achievements[index].higherThanRequirement && value > achievements[index].requirement)) {
					return;
				} else {
					// Within this class, only this line sets the in-memory flag that
					// checkAchievementsSubmitted reads.
					achievements[index].achieved = true;
					// TextMeshPro rich text puts the name in bold colour, then the description in
					// grey on a second line.
					notifications.add("<b><#4B8BCC>"+achievements[index].name+"</color></b> Achievement Complete!\n"+"<#aaaaaa>"+achievements[index].desc);
					// This must come before updateNumComplete, because getNumComplete counts
					// prefs; in the other order the shown total would lag by one.
					ObscuredPrefs.SetInt("achievement_"+whichAchievement, 1);
					
					// Sent only while logged in; checkAchievementsSubmitted can resend completions
					// later.
					if (NoodleGPGSHandler.isLoggedIn()) {
						NoodleGPGSHandler.Achieve(achievements[index].androidID);
					}
					updateNumComplete();
					
					gamecenter.reportAchievements();
				}
			} else {
				// An unknown ID is only logged; nothing is stored, shown or sent.
				Debug.Log("Error: couldn't find achievement: "+whichAchievement);
			}
		}
	}
	
	/// <summary>
	/// Resends every entry whose in-memory achieved flag is set, and prefs are not read here.
	/// Unlike checkAchievement, this method does not test NoodleGPGSHandler.isLoggedIn itself.
	/// </summary>
	public void checkAchievementsSubmitted() {
		for (int i=0; i<achievements.Length; i++) {
			if (achievements[i].achieved) {
				NoodleGPGSHandler.Achieve(achievements[i].androidID);
			}
		}
	}
	
	public void renderPage() {
		
		// Both columns start empty, so switching pages replaces the text instead of appending to
		// it.
		achievementText.text = string.Empty;
		descriptionText.text = string.Empty;
		
		// Covers indices from curPage*8 up to the smaller of curPage*8+8 and 102; page 1 gives 8
		// to 15 and page 12 gives 96 to 101.
		for(int i=curPage*pageSize; i<Mathf.Min(curPage*pageSize+pageSize, achievements.Length); i++) {
			string numPadding = string.Empty;
			
			// Shown numbers 1 to 9 get a leading space so they line up under two-digit numbers;
			// numbers from 10 up get none.
			if (i+1 < 10) {
				numPadding = " ";
			}
			
			// Completion comes from prefs, not from the entry's achieved field, so earlier
			// sessions are reflected.
			bool achieved = Convert.ToBoolean(ObscuredPrefs.GetInt("achievement_"+achievements[i].ID, 0));
			if (achieved) {
				// Completed entries are dimmed with a translucent colour, and the name is struck
				// through; the description is dimmed too.
				achievementText.text += "<size=95%><#aaaaaa66>"+numPadding+"<sup>"+(i+1)+"</sup></color> <#fea40066><s>"+achievements[i].name+"</s> `</color></size>" + "\n";
				descriptionText.text += "<size=65%><#aaaaaa66>"+achievements[i].desc+"</color></size>"+"\n";

			} else {
				// Open entries keep full colour, and the visible number is i+1, so numbering is
				// one-based.
				achievementText.text += "<size=95%><#aaaaaa>"+numPadding+"<sup>"+(i+1)+"</sup></color> "+achievements[i].name+"</size>"+"\n";
				descriptionText.text += "<size=65%>"+achievements[i].desc+"</size>"+"\n";
			}
		}
		
		// Previous is hidden only on the first page.
		if (curPage == 0) {
			btn_prev.gameObject.SetActive(false);
		} else {
			btn_prev.gameObject.SetActive(true);
		}

		// Next is hidden once the page reaches the end; on page 12, 12*8+8 = 104, which is at
		// least 102.
		if (curPage*pageSize+pageSize >= achievements.Length) {
			btn_next.gameObject.SetActive(false);
		} else {
			btn_next.gameObject.SetActive(true);
		}

		// The total is refreshed on every draw, so it is current whenever the list is opened.
		updateNumComplete();
	}
	
	void nextPage() {
		// This is the same bound renderPage uses for the next button, so the index never passes
		// the last page.
		if(curPage*pageSize+pageSize < achievements.Length) {
			curPage += 1;
			renderPage();
		}
	}
	
	void prevPage() {
		// Stops at page 0.
		if(curPage > 0) {
			curPage -=1;
			renderPage();
		}
	}

	/// <summary>
	/// Counts the completions stored in prefs, as renderPage shows them, so those from earlier
	/// sessions are included.
	/// </summary>
	public int getNumComplete() {
		int ret = 0;
		foreach(AchievementInfo info in achievements) {
			// A missing key reads as 0, which counts as not completed.
			if (Convert.ToBoolean(ObscuredPrefs.GetInt("achievement_"+info.ID, 0))) {
				ret+=1;
			}
		}

		return ret;
	}

	public void updateNumComplete() {
		int num = getNumComplete();
		// Only when all 102 are done does the text turn coloured and use the "n/total" form;
		// otherwise it reads like "5 of 102 Complete".
		if (num == achievements.Length) {
			numCompleteText.text = "<#FCCD32>"+num+"/"+achievements.Length+" Complete";
		} else {
			numCompleteText.text = num+" of "+achievements.Length+" Complete";
		}
	}

	void showGCAchievements() {
		
	}
}
