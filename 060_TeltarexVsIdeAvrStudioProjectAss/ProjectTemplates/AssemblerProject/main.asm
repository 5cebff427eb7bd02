;
; $safeprojectname$
;
start:
    rjmp start
