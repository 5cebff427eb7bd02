;
; $safeitemname$.asm
;
; Created: $date$
; Author : $user$
;
