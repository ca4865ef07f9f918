// Stand-in for the iOS player's native plug-in functions that the game calls through DllImport("__Internal")
// (engine/device, not rebuilt): the review prompt is shown as a line.
#include <stdio.h>

void _requestReview(void)
{
    printf("[review prompt] the App Store asks for a rating of this game\n");
    fflush(stdout);
}
