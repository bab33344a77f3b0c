/*
 * The first line of eV.txt in the current working directory is read, and mode_Maker is set true
 * only when it equals a fixed constant. A missing file, an empty file or any other content gives
 * false.
 */
using System.IO;

namespace eddyRemoApp1
{
    class ModeChg
    {
        const string mode_filename = "eV.txt";
        const string content = "nabi304";
        public bool mode_Maker;
        public ModeChg()
        {

        }
        public void SetMode()
        {
            string path = Directory.GetCurrentDirectory() + "\\" + mode_filename;
            if (File.Exists(path))
            {
                StreamReader sr = new StreamReader(path);

                string file = sr.ReadLine();
                sr.Close();
                if (file == content)
                {
                    mode_Maker = true;
                }
                else
                {
                    mode_Maker = false;
                }
            }
            else
            {
                mode_Maker = false;
            }


        }


    }
}
