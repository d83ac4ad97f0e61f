#!/bin/sh
# Opens the folder given as the argument with the desktop's opener: open on macOS, xdg-open elsewhere.
if [ "$(uname)" = "Darwin" ]; then
    open "$1"
else
    xdg-open "$1"
fi
