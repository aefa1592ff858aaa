/* Stand-in for the Astellia game, which Linux lacks: a process named Astellia
   that waits until it is ended. */
#include <unistd.h>

int main(void)
{
    pause();
    return 0;
}
