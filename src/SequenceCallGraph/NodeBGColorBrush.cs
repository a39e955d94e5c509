/*
 * Hands out node background brushes from a fixed rotation of 25 standard colors. Each read of
 * NextBrush advances an index and wraps back to the first color after the last. ResetBrushColors
 * restarts the cycle, and SetIndexToColor positions the index so the next read returns a chosen
 * brush.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Collections;
using Infragistics.Win;

namespace SeqEdit.SequenceCallGraph
{
    internal class NodeBGColorBrush
    {
        /// <summary>
        /// Fixed palette filled once by the constructor; the wrap limit of 24 in IncrementNextColor
        /// assumes it holds exactly 25 brushes.
        /// </summary>
        private IList<Brush> mNodeColors;
        /// <summary>
        /// Index of the brush most recently returned; -1 means none yet, so the first read yields
        /// index 0.
        /// </summary>
        private int mNextColor = -1;  // Device will increment node color on node creation.

        // Initialize Node Background colors.
        public NodeBGColorBrush()
        {
            mNodeColors = new List<Brush>(25);
            PopulateNodeColors();
        }

        /// <summary>
        /// Every get advances the rotation, so two reads in a row return two different brushes.
        /// </summary>
        public Brush NextBrush
        {
            get
            {
                IncrementNextColor();
                return mNodeColors[mNextColor];
            }
        }

        public void ResetBrushColors()
        {
            mNextColor = -1;
        }

        /// <summary>
        /// If the brush is found at index i, the index becomes i - 1 so the next NextBrush returns
        /// that same brush; for i = 0 this gives -1, the same as a reset. A brush not in the
        /// palette leaves the rotation unchanged.
        /// </summary>
        public void SetIndexToColor(Brush curColorBrush)
        {
            int selectedIndex = mNodeColors.IndexOf(curColorBrush);

            if (selectedIndex >= 0)
                mNextColor = selectedIndex - 1;
        }

        private void IncrementNextColor()
        {
            ++mNextColor;
            // Wraps from 24 to 0, so the 26th read after a reset returns AliceBlue again.
            if (mNextColor > 24)
                mNextColor = 0;
        }

        private void PopulateNodeColors()
        {
            mNodeColors.Add(Brushes.AliceBlue);
            mNodeColors.Add(Brushes.Aquamarine);
            mNodeColors.Add(Brushes.Beige);
            mNodeColors.Add(Brushes.BurlyWood);
            mNodeColors.Add(Brushes.Lavender);
            mNodeColors.Add(Brushes.LightPink);
            mNodeColors.Add(Brushes.Gray);
            mNodeColors.Add(Brushes.GreenYellow);
            mNodeColors.Add(Brushes.IndianRed);
            mNodeColors.Add(Brushes.Ivory);

            mNodeColors.Add(Brushes.LightBlue);
            mNodeColors.Add(Brushes.LightGray);
            mNodeColors.Add(Brushes.LightSalmon);
            mNodeColors.Add(Brushes.LightYellow);
            mNodeColors.Add(Brushes.MistyRose);
            mNodeColors.Add(Brushes.Plum);
            mNodeColors.Add(Brushes.MediumTurquoise);
            mNodeColors.Add(Brushes.PeachPuff);
            mNodeColors.Add(Brushes.Moccasin);
            mNodeColors.Add(Brushes.OldLace);

            mNodeColors.Add(Brushes.PaleGreen);
            mNodeColors.Add(Brushes.Peru);
            mNodeColors.Add(Brushes.PowderBlue);
            mNodeColors.Add(Brushes.Tan);
            mNodeColors.Add(Brushes.Silver);
        }
    }
}
