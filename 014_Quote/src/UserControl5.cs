// Quote.UserControl5: the quote-tile panel, a 4 x 3 grid of UserControl7 tiles. Written from what
// the tiles call on UserControl5.self. It keeps one slot per tile (symbol, name, quantity), saves
// the slots to AppUsersRootPath\QuoteCustomPanel.txt as "symbol,name,quantity" lines, and fills the
// tiles from that file when it is created. A click on the panel outside the tiles sends
// "QuoteCustomClearBorder", which takes the focus border off the focused tile.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using I4Framework;
using static I4Framework.Define;

namespace Quote
{
    public class UserControl5 : UserControl
    {
        public static UserControl5 self = null;

        private const int TileColumns = 4;
        private const int TileRows = 3;
        private readonly string[][] slots = new string[TileColumns * TileRows][];
        private readonly UniformGrid grid = new UniformGrid { Columns = TileColumns, Rows = TileRows, Background = Brushes.Transparent };

        private static string FileName
        {
            get { return Prop.AppUsersRootPath + "QuoteCustomPanel.txt"; }
        }

        public UserControl5()
        {
            self = this;
            Content = grid;
            grid.MouseLeftButtonDown += (s, e) =>
            {
                if (e.OriginalSource == grid)
                    Func.SendMessage(this, MessageType.ShowSelectedValue, null, "QuoteCustomClearBorder");
            };

            for (int i = 0; i < slots.Length; i++)
                slots[i] = new string[] { "", "", "1" };
            LoadCustom();

            for (int i = 0; i < slots.Length; i++)
            {
                UserControl7 tile = new UserControl7();
                tile.children_index = i;
                tile.Width = 175;
                tile.Height = 128;
                grid.Children.Add(tile);

                // A saved tile gets its symbol back; a slot saved without a name shows its symbol
                // until the lookup supplies one (the tile drops quotes while its name is empty).
                if (slots[i][0] != "")
                    tile.AddIdFromOther(slots[i][0], slots[i][1] != "" ? slots[i][1] : slots[i][0], Convert.ToInt32(slots[i][2]));
            }
        }

        private void LoadCustom()
        {
            try
            {
                if (!File.Exists(FileName))
                    return;
                string[] lines = File.ReadAllLines(FileName);
                for (int i = 0; i < lines.Length && i < slots.Length; i++)
                {
                    string[] parts = lines[i].Split(',');
                    int num;
                    if (parts.Length >= 3 && int.TryParse(parts[2], out num) && num > 0)
                        slots[i] = new string[] { parts[0], parts[1], num.ToString() };
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Records the tile's symbol and name in its slot. An empty name for the symbol already in
        /// the slot keeps the known name.
        /// </summary>
        public void AddIdIntoList(int index, string symbol, string name)
        {
            if (index < 0 || index >= slots.Length)
                return;
            if (name == "" && slots[index][0] == symbol)
                name = slots[index][1];
            slots[index][0] = symbol;
            slots[index][1] = name;
        }

        /// <summary>
        /// Empties the tile's slot; its quantity stays.
        /// </summary>
        public void RemoveIdIntoList(int index)
        {
            if (index < 0 || index >= slots.Length)
                return;
            slots[index][0] = "";
            slots[index][1] = "";
        }

        public void ChangeNum(int index, int num)
        {
            if (index < 0 || index >= slots.Length)
                return;
            slots[index][2] = num.ToString();
            SaveCustom();
        }

        public void SaveCustom()
        {
            try
            {
                List<string> lines = new List<string>();
                foreach (string[] slot in slots)
                    lines.Add(string.Join(",", slot));
                Directory.CreateDirectory(Path.GetDirectoryName(FileName));
                File.WriteAllLines(FileName, lines.ToArray());
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
    }
}
