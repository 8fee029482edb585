/*
 * Holds Russian, English and French UI strings under the same ids and returns the one for the
 * current language. The language is stored in PlayerPrefs under "lang" as an index into allLng.
 * lng reads it back on every access, and GetLocalization uses it to pick a table; Unknown and
 * every unlisted language use the English table. The GetLanguageString variants turn the same
 * setting into two-letter codes. One shared object is reached through Instance and is created on
 * first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Localization
{
	/// <summary>
	/// Backing field for Instance: null until the first get, or whatever was last assigned through
	/// the setter.
	/// </summary>
	private static Localization instance;

	/// <summary>
	/// Each table maps a shared id to display text. A collection initializer throws
	/// ArgumentException on a duplicate key, so adding an id twice makes construction fail and with
	/// it every call through Instance.
	/// </summary>
	private Dictionary<string, string> ru;
	private Dictionary<string, string> en;
	private Dictionary<string, string> fr;
	
	private List<SystemLanguage> allLng;
	
	public Localization ()
	{
		
		// Convert.ToChar(10) is a line feed, the same as the \n written in other entries, so these
		// messages show on two lines.
		ru = new Dictionary<string, string> (){
				{"Privacy Policy", "Политика конфиденциальности"},
				{"Buy", "Купить"},
				{"RemoveAds", "+убрать рекламу"},
				{"Cancel", "Отмена"},
				{"Retry", "Повторить"},
				{"Error_ios", "Не удается подключиться" +Convert.ToChar(10) + "к iTunes Store"},
				{"Error_android","Не удается подключиться" +Convert.ToChar(10) + "к Google Play"},
				{"Error_samsung","Не удается подключиться" +Convert.ToChar(10) + "к Samsung Apps"},
				{"Error_wp", "Не удается подключиться" +Convert.ToChar(10) + "к Windows Store"},
				{"Close", "Закрыть"},
				{"Restore", "Восстановить покупки"},
				{"Review", "Оставить отзыв"},
				{"ReviewClose", "Позже"},
				{"ReviewText", "Если вам понравилася наша\nигра, пожалуйста оставьте\nотзыв. Это займет совсем\nнемного времени и поможет\nнам делать игры еще лучше.\nСпасибо!"},
				{"Min", " мин"},
				{"Quit", "Выйти"},
				{"Parent", "Для родителей"},
				{"QuitText", "Вы уверены," +Convert.ToChar(10) + "что хотите выйти?"},
				{"AdsTextTop", "7 цветов и рекламный блок"},
				{"AdsTextBottom", "4/7/10 цветов и отсутствие рекламы"},
				{"CalculatorText", "Родительская зона, для входа\nрешите пример:"},
				{"Language", "Русский"},
				{"News", "Новости"},
				{"Music", "Музыка"},
				{"Timer", "Время игры: "},
				{"TellFriend", "Рассказать другу"},
				{"BugReport", "Сообщить об ошибке"},
				{"Facebook", "Facebook"},
				{"Twitter", "Twitter"},
				{"FeatureRequest", "Предложить идею"},
				{"MessageBodyBugReport", "Здравствуйте! \nЯ хочу сообщить об ошибке в вашем приложении. \n\nРаздел игры, в котором была обнаружена ошибка: (пожалуйста, опишите сцену или пункт меню). \n\nОжидаемый результат работы приложения в данном месте: (пожалуйста, опишите, как, по вашему мнению, должно работать приложение). \n\nФактический результат: (пожалуйста, опишите, как приложение работает в действительности). \n\n(Ваше имя)"},
				{"MessageBodyFeature", "Здравствуйте! \nЯ хочу предложить свою идею по усовершенствованию вашего приложения. \n\nРаздел приложения, где нужно внести изменения: (опишите сцену или пункт меню). \n\nПредлагаемые изменения: (опишите своими словами идею). \n\n(Ваше имя)"},
				{"MessageBodyTellFriend", "Привет! \n\nМой ребенок с удовольствием играет в приложение \"Радужный Паровоз: учим цвета\" - это развивающая раскраска для детей! Я думаю, что вам тоже стоит попробовать! Просто нажми на ссылку ниже или найди \"Радужный Паровоз: учим цвета\" в iTunes App Store или в Google Play.\n\n"},
				{"MessageBodyTellFriendAmazon", "Привет! \n\nМой ребенок с удовольствием играет в приложение Радужный Паровоз: учим цвета - это развивающая раскраска для детей! Я думаю, что вам тоже стоит попробовать! Просто нажми на ссылку ниже или найди \"Радужный Паровоз: учим цвета\" в Amazon App Store.\n\n"},
				{"MessageSubjBugReport", "Сообщение об ошибке"},
				{"MessageSubjFeature", "Предложение идеи"},
				{"MessageSubjTellFriend", "Приложение для детей \"Радужный Паровоз: учим цвета\""},
				{"TouchToPlayAgain", "Для перезапуска коснитесь экрана"},
				{"DemoSceneText", "Для продолжения игры нажмите кнопку купить"},
		};
		
		// Also serves Unknown and any language other than Russian or French, since GetLocalization
		// falls through to this table.
		en = new Dictionary<string, string> (){
				{"Privacy Policy", "Privacy Policy"},
				{"Buy", "Buy"},
				{"RemoveAds", "+remove ads"},
				{"Cancel", "Cancel"},
				{"Retry", "Retry"},
				{"Error_ios", "Cannot connect" + Convert.ToChar(10) +"to iTunes Store"},
				{"Error_android","Cannot connect" + Convert.ToChar(10) +  "to Google Play"},
				{"Error_samsung","Cannot connect" + Convert.ToChar(10) +  "to Samsung Apps"},
				{"Error_wp", "Cannot connect" + Convert.ToChar(10) +  "to Windows Store"},	
				{"Close", "Close"},
				{"Restore", "Restore purchases"},
				{"Review", "Rate it!"},
				{"ReviewClose", "Later"},
				{"ReviewText", "If you like this game,\n please rate it.\nIt takes very little time.\n Thank you!"},
				{"Min", " min"},
				{"Quit", "Quit"},
				{"Parent", "For parents"},
				{"QuitText", "Are you sure" +Convert.ToChar(10) + "you want to quit?"},
				{"AdsTextTop", "7 colors with ADs"},
				{"AdsTextBottom", "4/7/10 colors without ADs"},
				{"CalculatorText", "To enter the parent zone\nsolve an example:"},
				{"Language", "English"},
				{"News", "News"},
				{"Music", "Music"},
				{"Timer", "Playing time: "},
				{"TellFriend", "Tell a friend"},
				{"BugReport", "Bug report"},
				{"Facebook", "Facebook"},
				{"Twitter", "Twitter"},
				{"FeatureRequest", "Feature request"},
				{"MessageBodyBugReport", "Hello! \nI want to report a bug in your app: \n \nThe part of the app where you found a bug: (please, describe the scene or point of menu). \n \nExpected result: (please, describe, in what way the app should work, in your opinion). \n \nActual result: (please, describe, in what way the app works now). \n \n(Your name)"},
				{"MessageBodyFeature", "Hello! \nI want to suggest an idea to improve your app. \n \nThe part of the app, which requires changing: (please, describe the scene or point of menu). \n \nSuggested changes: (please, describe your idea here). \n \n(Your name)"},
				{"MessageBodyTellFriend", "Hello! \nMy child plays the app \"Rainbow Train: Teach Colors\" with great delight. It is an educational coloring book for kids! I think, you should also check it out! Just follow the link below to download the game or find \"Rainbow Train: Teach Colors\" in the iTunes App Store or in the Google Play.\n\n"},
				{"MessageBodyTellFriendAmazon", "Hello! \nMy child plays the app \"Rainbow Train: Teach Colors\" with great delight. It is an educational coloring book for kids! I think, you should also check it out! Just follow the link below to download the game or find \"Rainbow Train: Teach Colors\" in the Amazon App Store.\n\n"},
				{"MessageSubjBugReport", "Bug Report"},
				{"MessageSubjFeature", "Feature Request"},
				{"MessageSubjTellFriend", " App for kids \"Rainbow Train: Teach Colors\""},
				{"TouchToPlayAgain", "Touch to play again"},
				{"DemoSceneText", "To continue the game, press the buy button"},
		};
		
		// Read only when lng is French; an id missing here comes back as the id itself, not as the
		// English text.
		fr = new Dictionary<string, string> (){
				{"Privacy Policy", "Politique de confidentialite"},
				{"Buy", "Acheter"},
				{"RemoveAds", "+pas de pubs"},
				{"Cancel", "Annulation"},
				{"Retry", "Repeter"},
				{"Error_ios", "Impossible de se connecter" +Convert.ToChar(10) + "a iTunes Store"},
				{"Error_android","Impossible de se connecter" +Convert.ToChar(10) + "a Google Play"},
				{"Error_amazon","Impossible de se connecter" +Convert.ToChar(10) + "a Amazon App Store"},
				{"Error_wp", "Impossible de se connecter" +Convert.ToChar(10) + "a Windows Store"},
				{"Close", "Proche"},
				{"Restore", "Restaurer achats"},
				{"Review", "Notez le!"},
				{"ReviewClose", "Plus tard"},
				{"ReviewText", "Si vous aimez ce jeu," +Convert.ToChar(10) + "s'il vous plait donnerais. " +Convert.ToChar(10) + "Il prend tres peu de temps." +Convert.ToChar(10) + "Merci!"},
				{"Min", " min"},
				{"Quit", "Quitter"},
				{"Parent", "Pour parents"},
				{"QuitText", "Etes-vous sur " +Convert.ToChar(10) + " vous voulez arreter de fumer?"},
				{"AdsTextTop", "7 couleurs et annonces"},
				{"AdsTextBottom", "4/7/10 couleurs sans publicite"},
				{"CalculatorText", "D'entrer zone des parents\nresoudre un exemple:"},
				{"Language", "Francais"},
				{"News", "Nouveaute"},
				{"Music", "Musique"},
				{"Timer", "Temps de jeu: "},
				{"TellFriend", "Envoyer a un ami"},
				{"BugReport", "Signaler un abus"},
				{"Facebook", "Facebook"},
				{"Twitter", "Twitter"},
				{"FeatureRequest", "Proposer un"},
				{"MessageBodyBugReport", "Bonjour! \nJe tiens à signaler un bug dans votre application. \n\nSections du jeu, dans lequel l'erreur a ete detectee: (S'il vous plait decrire la scene ou un element de menu). \n\nLes resultats escomptes de l'application dans un lieu donne : (s'il vous plaît decrire comment, a votre avis, l'application devrait fonctionner). \n\nResultat reel: (veuillez decrire comment l'application fonctionne dans la vraie vie). \n\n(Votre nom)"},
				{"MessageBodyFeature", "Bonjour! \nJe tiens a offrir mon idee pour améliorer votre application. \n\nSection de l'application dans laquelle vous devez apporter des modifications: (decrire un element de scene ou menu). \n\nModifications proposees: (Decrivez dans vos propres mots l'idee). \n\n(Votre nom)"},
				{"MessageBodyTellFriend", "Salut! \n\nMon enfant aime jouer \"Arc-en-train: Enseigner Couleurs\" - Ce livre de coloriage educatif pour les enfants! Je pense que vous devriez essayer, aussi! Il suffit de cliquer sur le lien ci-dessous ou trouver \"Arc-en-train: Enseigner Couleurs\" l'iTunes App Store ou Google Play.\n\n"},
				{"MessageBodyTellFriendAmazon", "Salut! \n\nMon enfant aime jouer \"Arc-en-train: Enseigner Couleurs\" - Ce livre de coloriage educatif pour les enfants! Je pense que vous devriez essayer, aussi! Il suffit de cliquer sur le lien ci-dessous ou trouver \"Arc-en-train: Enseigner Couleurs\" in Amazon App Store.\n\n"},
				{"MessageSubjBugReport", "Message d'erreur"},
				{"MessageSubjFeature", "Idees de propositions"},
				{"MessageSubjTellFriend", "Demande pour les enfants \"Arc-en-train: Enseigner Couleurs\""},
				{"TouchToPlayAgain", "Touchez pour jouer de nouveau"},
				{"DemoSceneText", "Pour continuer, cliquez pour acheter"},
		};
		
		// The order defines the integers saved under "lang": 0 Unknown, 1 English, 2 French, 3
		// Russian. Reordering changes which language an already saved setting means.
		allLng = new List<SystemLanguage>{SystemLanguage.Unknown, SystemLanguage.English, SystemLanguage.French, SystemLanguage.Russian};
	}

	/// <summary>
	/// Lazily creates one Localization on first read. The setter can replace it, and assigning null
	/// makes the next read build a fresh one.
	/// </summary>
	public static Localization Instance
	{
		get {
			if (instance == null)
				instance = new Localization();
			return instance;
		}
		set {
			instance = value;
		}
	}
	
	/// <summary>
	/// Recomputed from PlayerPrefs on every get, so a change made through the setter shows up in
	/// the next call of any method here.
	/// </summary>
	public SystemLanguage lng
	{
		get
		{
			// Default when nothing is saved: IndexOf gives -1 for a language not in allLng, and
			// Mathf.Max lifts that to 0 (Unknown). The modulo leaves 0 to 3 unchanged. A German
			// device therefore defaults to 0 and a French one to 2.
			int lng =  PlayerPrefs.GetInt("lang", Mathf.Max (0, allLng.IndexOf(Application.systemLanguage)) % allLng.Count);
			// A saved index above the last slot, such as 7, is replaced by that same
			// system-language default.
			if(lng > allLng.Count -1)
				lng = Mathf.Max(0, allLng.IndexOf(Application.systemLanguage)) % allLng.Count;
			
			return allLng[lng];
		}
		set
		{
			// Stores the position of value in allLng and saves at once, so the choice persists
			// across launches.
			PlayerPrefs.SetInt("lang", allLng.IndexOf(value));
			PlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// Two-letter code from the enum name: Russian gives "ru", French gives "fr", English gives
	/// "en". Unknown is mapped to "en" instead of the "un" its name would give.
	/// </summary>
	public string GetLanguageString()
	{
		
		if(lng == SystemLanguage.Unknown)
		{
			return "en";
		}
		return lng.ToString().ToLower().Substring(0, 2);
	}
	
	/// <summary>
	/// Unlike GetLanguageString this has no Unknown case, so Unknown yields "un".
	/// </summary>
	public string GetLanguageStringEn()
	{
		return lng.ToString().ToLower().Substring(0, 2);
	}
	
	/// <summary>
	/// Same as GetLanguageString except that English yields "us"; Unknown still gives "en".
	/// </summary>
	public string GetLanguageStringUs()
	{
		if(lng == SystemLanguage.Unknown)
		{
			return "en";
		}
		
		if(lng == SystemLanguage.English)
		{
			return "us";
		}
		return lng.ToString().ToLower().Substring(0, 2);
	}
	
	public string GetLocalization(string id)
	{
		string t = id;
		if(lng == SystemLanguage.Russian)
		{
			// TryGetValue sets t to null when the key is absent, overwriting the id copied above;
			// the null check below restores it.
			ru.TryGetValue(id, out t);
		}
		else if(lng == SystemLanguage.French)
		{
			fr.TryGetValue(id, out t);
		}
		else
		{
			en.TryGetValue(id, out t);
		}
		// Missing ids fall back to the id itself, so GetLocalization("Foo") returns "Foo" in every
		// language where Foo has no entry.
		if(t == null)
			t = id;
		return t;
	}
}
