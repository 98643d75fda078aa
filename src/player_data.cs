/*
 * Holds one player's name, position, civilisation and colour from a record.
 */
namespace aocrecs2
{
    class player_data
    {
        public string name = "";
        public float pos_x;
        public float pos_y;
        public byte civ;
        public byte color;
    }
}
