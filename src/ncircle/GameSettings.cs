/*
 * Holds the game's settings and high scores in one XML document and applies the stored theme and
 * audio flag to the game form on construction. Sections are found by position under the root: the
 * first holds environment settings, the second holds standard high scores and the third holds
 * mayhem scores. If loading fails, a fresh document with those three empty sections is built
 * instead. The other methods read and edit only the in-memory document; nothing reaches disk until
 * Save is called. InsertScore keeps each score list sorted from highest to lowest and capped at
 * ten entries, and GetLowestScore relies on that order.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing.Imaging;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Xml;
using HekkusNet;
using GXGraphicsLibrary;

namespace ncircle
{
	public class GameSettings
	{
		/// <summary>
		/// Cap on the number of entries kept in each score list; it is also the size GetLowestScore
		/// treats as a full list.
		/// </summary>
		private const int maxScoresToDisplay = 10;
		private string fileName;
        private mainForm game;

        private XmlDocument document;
        private XmlNode xmlSettingsNode;
        private XmlNode xmlScoresNode;
        private XmlNode xmlMayhemScoresNode;

		public GameSettings(string fileName, mainForm gameHandle)
		{
			this.fileName = fileName;
            game = gameHandle;

            document = new XmlDocument();
            // With no resolver, loading does not fetch external resources that the file might
            // reference.
            document.XmlResolver = null;
            try
            {
                document.Load(this.fileName);

                // Sections are taken by position, not by element name, so any other node placed
                // before them under the root would shift which node is read as which section.
                xmlSettingsNode = document.DocumentElement.ChildNodes[0];
                xmlScoresNode = document.DocumentElement.ChildNodes[1];
                // The indexer gives null past the end, so a file with one section throws here.
                if (xmlScoresNode == null)
                {
                    throw new XmlException("The settings file has no high score section.");
                }

                // A file with only two sections gets an empty mayhem section appended here, and it
                // is written out on the next Save.
                if (document.DocumentElement.ChildNodes.Count < 3)
                {
                    xmlMayhemScoresNode = document.DocumentElement.AppendChild(document.CreateElement("MayhemHighScores"));
                }
                else
                {
                    xmlMayhemScoresNode = document.DocumentElement.ChildNodes[2];
                }

                string theme = GetSetting("Theme");
                // GetSetting returns an empty string for a missing Theme, and in that case the
                // form keeps its current theme.
                game.gameTheme = (theme == "") ? game.gameTheme : theme;
                // A missing Audio value reaches bool.Parse as an empty string and throws. The
                // inner catch leaves GameSound unchanged without discarding the file that loaded.
                try
                {
                    game.GameSound = bool.Parse(GetSetting("Audio"));
                }
                catch
                {
                }
            }
            catch
            {
                // Reached on any earlier failure: a missing file, malformed XML, no root element,
                // or only one section. The loaded content is dropped and replaced with an empty
                // three-section document.
                document = new XmlDocument();
                XmlNode root = document.AppendChild(document.CreateElement("GameSettings"));
                xmlSettingsNode = root.AppendChild(document.CreateElement("Environment"));
                xmlScoresNode = root.AppendChild(document.CreateElement("HighScores"));
                xmlMayhemScoresNode = root.AppendChild(document.CreateElement("MayhemHighScores"));
            }
		}

        /// <summary>
        /// Write errors are swallowed, so a failed save loses the in-memory changes without any
        /// signal to the caller.
        /// </summary>
        public void Save()
        {
            try
            {
                document.Save(fileName);
            }
            catch { }
        }
        
        /// <summary>
        /// Returns the text of the first settings element with the given name. It returns an empty
        /// string when none is found, which callers cannot tell apart from an empty value.
        /// </summary>
        public string GetSetting(string section)
        {
            foreach (XmlNode node in xmlSettingsNode.ChildNodes)
            {
                if (node.Name == section)
                {
                    return node.InnerText;
                }
            }
            return "";
        }

        /// <summary>
        /// The standard type reads the standard list; every other type, practice included, reads
        /// the mayhem list. Any failure, such as an id past the end or a missing or non-numeric
        /// score attribute, yields 999999.
        /// </summary>
        public int GetScore(Game.GameType gameType, int id)
        {
            XmlNode xmlScore = gameType == Game.GameType.standard ? xmlScoresNode : xmlMayhemScoresNode;

            try
            {
                return int.Parse(xmlScore.ChildNodes[id].Attributes.GetNamedItem("score").Value);
            }
            catch
            {
                return 999999;
            }
        }

        /// <summary>
        /// Returns every entry in the chosen list, not just ten, each as {name, level, score}. A
        /// Score element missing any of the three attributes throws a NullReferenceException.
        /// </summary>
        public ArrayList GetAllScores(Game.GameType gameType)
        {
            ArrayList allScores = new ArrayList(maxScoresToDisplay);
            XmlNode xmlScore = gameType == Game.GameType.standard ? xmlScoresNode : xmlMayhemScoresNode;
            foreach(XmlNode score in xmlScore.ChildNodes)
            {
                string[] eachScore = {
                                         score.Attributes.GetNamedItem("name").Value,
                                         score.Attributes.GetNamedItem("level").Value,
                                         score.Attributes.GetNamedItem("score").Value
                                     };
                allScores.Add(eachScore);
            }

            return allScores;
        }

        /// <summary>
        /// Returns -1 while the list has fewer than ten entries, so any score qualifies. Once the
        /// list is full it returns the last entry's score, which is the lowest because InsertScore
        /// keeps the list in descending order.
        /// </summary>
        public int GetLowestScore(Game.GameType gameType)
        {
            XmlNode xmlScore = gameType == Game.GameType.standard ? xmlScoresNode : xmlMayhemScoresNode;

            int scoreCount = xmlScore.ChildNodes.Count;
            if (scoreCount < maxScoresToDisplay)
            {
                return -1;
            }
            return int.Parse(xmlScore.ChildNodes[scoreCount-1].Attributes.GetNamedItem("score").Value);
        }

        /// <summary>
        /// Inserts the new entry before the first entry with a strictly lower score, so ties go
        /// below existing equal scores. For example, with scores 500, 300, 300, a new 400 goes at
        /// index 1, while a new 300 finds no lower score and is appended.
        /// </summary>
        public void InsertScore(Game.GameType gameType, string name, int level, int score)
        {
            XmlNode xmlScore = gameType == Game.GameType.standard ? xmlScoresNode : xmlMayhemScoresNode;

            int scoreCount = xmlScore.ChildNodes.Count;
            if (scoreCount < 1)
            {
                XmlNode newNode = xmlScore.AppendChild(document.CreateElement("Score"));
                XmlAttributeCollection attributes = newNode.Attributes;
                XmlAttribute theAttribute = document.CreateAttribute("name");
                theAttribute.Value = name;
                attributes.Append(theAttribute);
                theAttribute = document.CreateAttribute("level");
                theAttribute.Value = level.ToString();
                attributes.Append(theAttribute);
                theAttribute = document.CreateAttribute("score");
                theAttribute.Value = score.ToString();
                attributes.Append(theAttribute);
            }
            else
            {
                int i;
                bool inserted = false;

                // Only the first ten entries are compared.
                for (i = 0; (i < scoreCount) && (i < maxScoresToDisplay); i++)
                {
                    if (GetScore(gameType, i) < score)
                    {
                        XmlNode newNode = xmlScore.InsertBefore(document.CreateElement("Score"), xmlScore.ChildNodes[i]);
                        XmlAttributeCollection attributes = newNode.Attributes;
                        XmlAttribute theAttribute = document.CreateAttribute("name");
                        theAttribute.Value = name;
                        attributes.Append(theAttribute);
                        theAttribute = document.CreateAttribute("level");
                        theAttribute.Value = level.ToString();
                        attributes.Append(theAttribute);
                        theAttribute = document.CreateAttribute("score");
                        theAttribute.Value = score.ToString();
                        attributes.Append(theAttribute);

                        inserted = true;
                        break;
                    }
                }

                // When no lower score was found, the entry is appended only if the list has room,
                // so a score below a full list is dropped.
                if (!inserted && xmlScore.ChildNodes.Count < maxScoresToDisplay)
                {
                    XmlNode newNode = xmlScore.AppendChild(document.CreateElement("Score"));
                    XmlAttributeCollection attributes = newNode.Attributes;
                    XmlAttribute theAttribute = document.CreateAttribute("name");
                    theAttribute.Value = name;
                    attributes.Append(theAttribute);
                    theAttribute = document.CreateAttribute("level");
                    theAttribute.Value = level.ToString();
                    attributes.Append(theAttribute);
                    theAttribute = document.CreateAttribute("score");
                    theAttribute.Value = score.ToString();
                    attributes.Append(theAttribute);
                }

                // After an insert into a full list, the surplus lowest entries are removed to
                // bring the list back to ten.
                while (xmlScore.ChildNodes.Count > maxScoresToDisplay)
                {
                    xmlScore.RemoveChild(xmlScore.LastChild);
                }
            }
        }

        /// <summary>
        /// Every settings element with this name is updated, not just the first one. If none
        /// exists, a new element is appended; the name must be a valid XML element name, or
        /// CreateElement throws.
        /// </summary>
        public void SetSetting(string section, string theValue)
        {
            bool found = false;
            foreach (XmlNode node in xmlSettingsNode.ChildNodes)
			{
				if (node.Name == section)
				{
					node.InnerText = theValue;
                    found = true;
				}
			}

            if (!found)
            {
                XmlNode node = xmlSettingsNode.AppendChild(document.CreateElement(section));
                node.InnerText = theValue;
            }
        }
	}
}
