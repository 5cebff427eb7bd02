#include <xc.h>

int main(void)
{
    while (1)
    {
    }
}
