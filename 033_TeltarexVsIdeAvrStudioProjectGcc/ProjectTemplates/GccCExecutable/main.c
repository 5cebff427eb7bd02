#include <avr/io.h>

int main(void)
{
    while (1)
    {
    }
}
