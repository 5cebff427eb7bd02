/* Stand-in for the XC8 compiler's xc.h (outside code, not on this machine): as the compiler's own, it brings in the
   I/O header of the device given as -mcpu. */
#ifndef _XC_H_
#define _XC_H_
#include <avr/io.h>
#endif
